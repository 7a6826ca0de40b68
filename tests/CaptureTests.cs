using System.Diagnostics;
using System.Drawing;
using System.Threading;
using Xunit;

namespace MarkerTool.Tests
{
	public class CaptureTests
	{
		[Fact]
		public void ActivationShowsTheDesktopAsTheCanvasBackground()
		{
			// A window of another program, green all over, is on the desktop before the overlay starts.
			Process window = Process.Start( "xlogo", "-bg #208040 -fg #208040 -geometry 200x200+100+100" );
			Thread.Sleep( 1500 );
			try
			{
				using( Overlay overlay = new Overlay() )
				{
					Bitmap background = (Bitmap)Overlay.Canvas( overlay.Start() ).BackgroundImage;
					Assert.Equal( Color.FromArgb( 32, 128, 64 ).ToArgb(), background.GetPixel( 200, 210 ).ToArgb() );
				}
			}
			finally
			{
				window.Kill();
				window.WaitForExit();
			}
		}
	}
}
