/*
 * Wraps a bandwidth figure in bits per second as a float and formats it with a unit chosen by its
 * size.
 */
using System;
using System.Net.NetworkInformation;

namespace NetPerf
{
	public class BandwidthNumber
	{
		private float bandwidth;

		public BandwidthNumber( float value )
		{
			this.bandwidth = value;
		}

		public BandwidthNumber( long value )
		{
			this.bandwidth = value;
		}

		public float Bandwidth
		{
			get { return this.bandwidth; }
			set { this.bandwidth = value; }
		}

		/// <summary>
		/// Each trailing comma in a format divides by 1000, so 2,500,000,000 gives "2.5 Gbps";
		/// exactly 1e9 falls to the Mbps branch as "1000 Mbps", and negative values give "???".
		/// </summary>
		public override string ToString()
		{
			if ( this.bandwidth > 1e9 )
			{
				return String.Format("{0:0,,,.##} Gbps", this.bandwidth);
			}
			else if ( this.bandwidth > 1e6 )
			{
				return String.Format("{0:0,,.##} Mbps", this.bandwidth);
			}
			else if ( this.bandwidth > 1e3 )
			{
				return String.Format("{0:0,.##} Kbps", this.bandwidth);
			}
			else if ( this.bandwidth >= 0 )
			{
				return String.Format("{0:0.##} bps", this.bandwidth);
			}
			else
			{
				return "???";
			}
		}
	}
}
