
/*
 * A process-wide static switch for screenshot mode, off until other code sets it.
 */
namespace Client.Helper {
	public class THelperScreenshot {
		public static bool IsScreenshotMode = false;
		}
	}
