using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.NetworkInformation;

namespace NetPerf
{
	/// <summary>
	/// This class captures metrics for the network
	/// </summary>
	public class Perfmon
	{
		/// <summary>
		/// returns the real-time performance data
		/// </summary>
		public static PerformanceCounter GetICACounter(string name)
		{
			// Returns null when no instance is found or when setup fails, and every caller checks
			// for null.
			PerformanceCounter perfCounter;
			try
			{
				PerformanceCounterCategory pcc = new PerformanceCounterCategory("ICA Session");
				string[] instance_names = pcc.GetInstanceNames();
                perfCounter = null;
                foreach (string instance_name in instance_names)
                {
                    // Only the first instance whose name starts with "Console" is used; other
                    // session instances are ignored.
                    if (instance_name.Length >= 7 &&
                       instance_name.Substring(0, 7) == "Console")
                    {
                        perfCounter = new PerformanceCounter("ICA Session",
                                        name,
                                        instance_name,
                                        true);
                        break;
                    }
                }
			}
			catch (ArgumentException ae)
			{
				Trace.WriteLine("Fail to initialize performance counter " + name + ". " + ae.Message);
				perfCounter = null;
			}
			catch (InvalidOperationException ioe)
			{
				Trace.WriteLine("Fail to initialize performance counter " + name + ". " + ioe.Message);
				perfCounter = null;
			}
			catch (Win32Exception w32e)
			{
				Trace.WriteLine("Fail to initialize performance counter " + name + ". " + w32e.Message);
				perfCounter = null;
			}
			catch (UnauthorizedAccessException uae)
			{
				Trace.WriteLine("Fail to initialize performance counter " + name + ". " + uae.Message);
				perfCounter = null;
			}
			return perfCounter;
		}

		/// <summary>
		/// Checks whether the perfmon counters can be found
		/// </summary>
		public static bool ArePerfmonCountersAvailable
		{
			get
			{
				// the counter chosen shouldn't be critical
				PerformanceCounter generic = GetICACounter("Output Session Bandwidth");
				if (generic != null)
				{
					generic.Close();
					return true;
				}
				return false;
			}
		}
	}

	/// <summary>
	/// Captures metrics about the network
	/// </summary>
	public class Network
	{
		/// <summary>
		/// Accesses the perfmon counters
		/// </summary>
		private PerformanceCounter lineSpeed = null,
			averageLatency = null,
			outputSessionBandwidth = null,
			inputSessionBandwidth = null;

		/// <summary>
		/// Data serialization
		/// </summary>
		private object networkLock = new Object();

		/// <summary>
		/// Tracking historical data
		/// </summary>
		private List<float> lineSpeedHistory = new List<float>(),
			averageLatencyHistory = new List<float>(),
			outputSessionBandwidthHistory = new List<float>(),
			inputSessionBandwidthHistory = new List<float>();

		/// <summary>
		/// Queuing new, unmerged reads
		/// </summary>
		private Queue<float> newLineSpeedHistory = new Queue<float>(),
			newAverageLatencyHistory = new Queue<float>(),
			newOutputSessionBandwidthHistory = new Queue<float>(),
			newInputSessionBandwidthHistory = new Queue<float>();
		/// <summary>
		/// Updates the network configuration
		/// </summary>
		public Network()
		{
			try
			{
				// Any of the four counters may be null. The accessors below return -1 for a null
				// counter, and CollectData skips it.
				lineSpeed = Perfmon.GetICACounter("Output Session Line Speed");
				averageLatency = Perfmon.GetICACounter("Latency - Session Average");
				outputSessionBandwidth = Perfmon.GetICACounter("Output Session Bandwidth");
				inputSessionBandwidth = Perfmon.GetICACounter("Input Session Bandwidth");

				float curLineSpeed = 0.0f,
					curAverageLatency = 0.0f;
				if (lineSpeed != null)
				{
					// The first NextValue of a rate counter usually returns 0, so the seed value
					// may be 0.
					curLineSpeed = lineSpeed.NextValue();
				}
				if (averageLatency != null)
				{
					curAverageLatency = averageLatency.NextValue();
				}

				// Every history list starts with 120 points, and merging removes one point for
				// each point it adds, so the length stays at 120 for charting.
				for (int x = 0; x < 120; ++x)
				{
					lineSpeedHistory.Add(curLineSpeed);
					averageLatencyHistory.Add(curAverageLatency);
					outputSessionBandwidthHistory.Add(0);
					inputSessionBandwidthHistory.Add(0);
				}

				// Runs only once, so UsingSessionReliability reflects the connections present when
				// the object was built.
				DetectIfCGPActive();
			}
			catch (InvalidOperationException ioe)
			{
				Trace.WriteLine("Fail to intialize Network configuration reader module: " + ioe.Message);
			}
			catch (Win32Exception w32e)
			{
				Trace.WriteLine("Fail to intialize Network configuration reader module: " + w32e.Message);
			}
			catch (UnauthorizedAccessException uae)
			{
				Trace.WriteLine("Fail to intialize Network configuration reader module: " + uae.Message);
			}
		}

		/// <summary>
		/// Accessor to grab the current line speed
		/// </summary>
		public long EstimatedBandwidth
		{
			get
			{
				lock (networkLock)
				{
					if (lineSpeed == null)
					{
						return -1;
					}
					else
					{
						try
						{
							// Returns the last merged point, not the last collected one; readings
							// still queued in the new-data queues do not show up here until
							// MergeNewDataPoints runs.
							return (long)lineSpeedHistory.Last();
						}
						catch (ArgumentNullException ane)
						{
							Trace.WriteLine("Fail to get current line speed " + ane.Message);
							return 0;
						}
						catch (InvalidOperationException ioe)
						{
							Trace.WriteLine("Fail to get current line speed " + ioe.Message);
							return 0;
						}
					}
				}
			}
		}

		/// <summary>
		/// Accessor to grab the current average latency
		/// </summary>
		public long EstimatedLatency
		{
			get
			{
				lock (networkLock)
				{
					if (averageLatency == null)
					{
						return -1;
					}
					else
					{
						try
						{
							return (long)averageLatencyHistory.Last();
						}
						catch (ArgumentNullException ane)
						{
							Trace.WriteLine("Fail to get current average latency " + ane.Message);
							return 0;
						}
						catch (InvalidOperationException ioe)
						{
							Trace.WriteLine("Fail to get current average latency " + ioe.Message);
							return 0;
						}
					}
				}
			}
		}

		/// <summary>
		/// Accessor to grab the current output session bandwidth
		/// </summary>
		public long OutputBandwidthUsage
		{
			get
			{
				lock (networkLock)
				{
					if (outputSessionBandwidth == null)
					{
						return -1;
					}
					else
					{
						try
						{
							return (long)outputSessionBandwidthHistory.Last();
						}
						catch (ArgumentNullException ane)
						{
							Trace.WriteLine("Fail to get current output session bandwidth " + ane.Message);
							return 0;
						}
						catch (InvalidOperationException ioe)
						{
							Trace.WriteLine("Fail to get current output session bandwidth " + ioe.Message);
							return 0;
						}
					}
				}
			}
		}

		/// <summary>
		/// Accessor to grab the current input session bandwidth
		/// </summary>
		public long InputBandwidthUsage
		{
			get
			{
				lock (networkLock)
				{
					if (inputSessionBandwidth == null)
					{
						return -1;
					}
					else
					{
						try
						{
							return (long)inputSessionBandwidthHistory.Last();
						}
						catch (ArgumentNullException ane)
						{
							Trace.WriteLine("Fail to get current input session bandwidth " + ane.Message);
							return 0;
						}
						catch (InvalidOperationException ioe)
						{
							Trace.WriteLine("Fail to get current input session bandwidth " + ioe.Message);
							return 0;
						}
					}
				}
			}
		}

		/// <summary>
		/// Accessor to grab data points to construct a line speed chart
		/// </summary>
		public List<float> EstimatedBandwidthHistory
		{
			get
			{
				List<float> retValue;
				lock (networkLock)
				{
					// Returns the live list rather than a copy, so the caller reads it outside the
					// lock while merges keep changing it.
					retValue = lineSpeedHistory;
				}
				return retValue;
			}
		}

		/// <summary>
		/// Accessor to grab data points to construct an average latency chart
		/// </summary>
		public List<float> AverageLatencyHistory
		{
			get
			{
				List<float> retValue;
				lock (networkLock)
				{
					retValue = averageLatencyHistory;
				}
				return retValue;
			}
		}

		/// <summary>
		/// Accessor to grab data points to construct an output session bandwidth chart
		/// </summary>
		public List<float> OutputSessionBandwidthHistory
		{
			get
			{
				List<float> retValue;
				lock (networkLock)
				{
					retValue = outputSessionBandwidthHistory;
				}
				return retValue;
			}
		}

		/// <summary>
		/// Accessor to grab data points to construct an input session bandwidth chart
		/// </summary>
		public List<float> InputSessionBandwidthHistory
		{
			get
			{
				List<float> retValue;
				lock (networkLock)
				{
					retValue = inputSessionBandwidthHistory;
				}
				return retValue;
			}
		}

		/// <summary>
		/// Grab a new reading from performance counters
		/// </summary>
		public void CollectData()
		{
			lock (networkLock)
			{
				try
				{
					if (lineSpeed != null)
					{
						// Each queue keeps at most 120 pending readings. When merges fall behind,
						// the oldest readings are dropped first, which matches the chart length.
						newLineSpeedHistory.Enqueue(lineSpeed.NextValue());
						// dump excessive entries
						if (newLineSpeedHistory.Count > 120)
						{
							newLineSpeedHistory.Dequeue();
						}
					}

					if (averageLatency != null)
					{
						newAverageLatencyHistory.Enqueue(averageLatency.NextValue());
						// dump excessive entries
						if (newAverageLatencyHistory.Count > 120)
						{
							newAverageLatencyHistory.Dequeue();
						}
					}

					if (outputSessionBandwidth != null)
					{
						newOutputSessionBandwidthHistory.Enqueue(outputSessionBandwidth.NextValue());
						// dump excessive entries
						if (newOutputSessionBandwidthHistory.Count > 120)
						{
							newOutputSessionBandwidthHistory.Dequeue();
						}
					}

					if (inputSessionBandwidth != null)
					{
						newInputSessionBandwidthHistory.Enqueue(inputSessionBandwidth.NextValue());
						// dump excessive entries
						if (newInputSessionBandwidthHistory.Count > 120)
						{
							newInputSessionBandwidthHistory.Dequeue();
						}
					}
				}
				catch (InvalidOperationException ioe)
				{
					Trace.WriteLine("Network.CollectData failed " + ioe.Message);
				}
			}
		}

		/// <summary>
		/// Merge new readings into historical data for charting
		/// </summary>
		public void MergeNewDataPoints()
		{
			lock (networkLock)
			{
				// Each merged point removes the oldest history point first, so the lists stay at
				// 120 entries; with 3 queued readings, 3 are shifted out and 3 appended.
				while (newLineSpeedHistory.Count > 0)
				{
					lineSpeedHistory.RemoveAt(0);
					lineSpeedHistory.Add(newLineSpeedHistory.Dequeue());
				}
				while (newAverageLatencyHistory.Count > 0)
				{
					averageLatencyHistory.RemoveAt(0);
					averageLatencyHistory.Add(newAverageLatencyHistory.Dequeue());
				}
				while (newOutputSessionBandwidthHistory.Count > 0)
				{
					outputSessionBandwidthHistory.RemoveAt(0);
					outputSessionBandwidthHistory.Add(newOutputSessionBandwidthHistory.Dequeue());
				}
				while (newInputSessionBandwidthHistory.Count > 0)
				{
					inputSessionBandwidthHistory.RemoveAt(0);
					inputSessionBandwidthHistory.Add(newInputSessionBandwidthHistory.Dequeue());
				}
			}
		}

		/// <summary>
		/// Release performance counter object
		/// </summary>
		public void Close()
		{
			lock (networkLock)
			{
				// Each counter is nulled after it is closed, so the accessors then return -1 and
				// CollectData stops reading it.
				if (outputSessionBandwidth != null)
				{
					outputSessionBandwidth.Close();
					outputSessionBandwidth = null;
				}
				if (inputSessionBandwidth != null)
				{
					inputSessionBandwidth.Close();
					inputSessionBandwidth = null;
				}
				if (averageLatency != null)
				{
					averageLatency.Close();
					averageLatency = null;
				}
				if (lineSpeed != null)
				{
					lineSpeed.Close();
					lineSpeed = null;
				}
			}
		}

		/// <summary>
		/// Check for Connection Guarantee or CGP (a.k.a Session Reliability)
		/// </summary>
		private bool usingSessionReliability;
		public bool UsingSessionReliability { get { return usingSessionReliability; } }
		private void DetectIfCGPActive()
		{
			// by default, assume CGP isn't active
			usingSessionReliability = false;

			IPGlobalProperties ipProperties = IPGlobalProperties.GetIPGlobalProperties();
			TcpConnectionInformation[] activeTcpConnections = ipProperties.GetActiveTcpConnections();

			// check existing connections to see if there's something hitting port 2598
			foreach (TcpConnectionInformation tcInfo in activeTcpConnections)
			{
				// is the local port 2598 in use?
				if (tcInfo.LocalEndPoint.Port == 2598 &&
					tcInfo.State == TcpState.Established)
				{
					usingSessionReliability = true;
					break;
				}
				// primitive detection for CGP w/out using WMI (primarily for Storefront)
				if (tcInfo.LocalEndPoint.Port == 1494 &&
					tcInfo.LocalEndPoint.Address.Address != tcInfo.RemoteEndPoint.Address.Address &&
					tcInfo.State == TcpState.Established)
				{
					break;
				}
			}
		}
	}

}
