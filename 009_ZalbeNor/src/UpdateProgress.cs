/*
 * Names update stages; declaration order numbers them from Backup = 0 to Launching = 4.
 */
namespace ZalbeNor
{
	public enum UpdateProgress
	{
		Backup,
		Download,
		Expand,
		Copy,
		Launching
	}
}
