using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace MarkerTool.Tests
{
	public class CaptureTests
	{
		[Fact]
		public void ActivationShowsTheDesktopAsTheCanvasBackground()
		{
			Color green = Color.FromArgb( 32, 128, 64 );
			Form window = new Form();
			window.BackColor = green;
			window.StartPosition = FormStartPosition.Manual;
			window.Bounds = new Rectangle( 100, 100, 200, 200 );
			bool painted = false;
			window.Paint += delegate { painted = true; };
			Thread thread = new Thread( () => Application.Run( window ) );
			thread.Start();
			Overlay.Wait( () => painted );
			Thread.Sleep( 500 );
			Point middle = (Point)window.Invoke( (System.Func<Point>)( () => window.PointToScreen( new Point( 100, 100 ) ) ) );
			try
			{
				using( Overlay overlay = new Overlay() )
				{
					Bitmap background = (Bitmap)Overlay.Canvas( overlay.Start() ).BackgroundImage;
					Assert.Equal( green.ToArgb(), background.GetPixel( middle.X, middle.Y ).ToArgb() );
				}
			}
			finally
			{
				window.Invoke( (MethodInvoker)window.Close );
			}
		}
	}
}
