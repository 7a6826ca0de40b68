/*
 * Drives the toolbar of a started overlay: its Minimize and Close buttons, and dragging the grip
 * button to move the toolbar's parent panel. Each test clicks or raises mouse events on the
 * toolbar, then polls until the effect shows.
 */
using System.Drawing;
using System.Windows.Forms;
using Xunit;

namespace MarkerTool.Tests
{
	public class ToolBarTests
	{
		[Fact]
		public void MinimizeHidesTheToolbarAndTheNextActivationCapturesAgain()
		{
			using( Overlay overlay = new Overlay() )
			{
				MarkerToolCanvas form = overlay.Start();
				ToolBar toolBar = Overlay.ToolBar( form );
				// Keeping the first background image lets the test check that reactivation
				// captures a fresh one rather than reusing it.
				Image first = Overlay.Canvas( form ).BackgroundImage;
				Overlay.Click( form, "Minimize" );
				Overlay.Wait( () => form.WindowState == FormWindowState.Minimized );
				Assert.False( toolBar.Visible );

				// Activate goes through Invoke so it runs on the form's own thread, as Windows
				// Forms requires for control calls.
				form.Invoke( (MethodInvoker)form.Activate );
				Overlay.Wait( () => toolBar.Visible && Overlay.Canvas( form ).BackgroundImage != first );
			}
		}

		[Fact]
		public void CloseClosesTheOverlayAndTellsTheOwner()
		{
			using( Overlay overlay = new Overlay() )
			{
				MarkerToolCanvas form = overlay.Start();
				Overlay.Click( form, "Close" );
				Overlay.Wait( () => !form.Visible );
				Assert.Equal( 1, overlay.Closed );
			}
		}

		[Fact]
		public void DraggingTheGripMovesTheToolbarAndKeepsItOnTheScreen()
		{
			using( Overlay overlay = new Overlay() )
			{
				MarkerToolCanvas form = overlay.Start();
				ToolBar toolBar = Overlay.ToolBar( form );
				Control panel = toolBar.Parent;
				Point start = panel.Location;
				Rectangle grip = toolBar.Buttons[ 0 ].Rectangle;
				// Pressing at the grip's centre starts the drag, and moves are measured from this
				// point, so moving to (x-100, y+50) shifts the panel by -100, +50.
				int x = grip.X + grip.Width / 2;
				int y = grip.Y + grip.Height / 2;
				Overlay.Raise( toolBar, "OnMouseDown", new MouseEventArgs( MouseButtons.Left, 1, x, y, 0 ) );
				Overlay.Raise( toolBar, "OnMouseMove", new MouseEventArgs( MouseButtons.Left, 0, x - 100, y + 50, 0 ) );
				Assert.Equal( new Point( start.X - 100, start.Y + 50 ), panel.Location );

				// Overshooting 5000 pixels left and down clamps the panel to the form's left edge,
				// with its bottom on the form's bottom.
				Overlay.Raise( toolBar, "OnMouseMove", new MouseEventArgs( MouseButtons.Left, 0, x - 5000, y + 5000, 0 ) );
				Overlay.Raise( toolBar, "OnMouseUp", new MouseEventArgs( MouseButtons.Left, 1, x, y, 0 ) );
				Assert.Equal( new Point( form.Bounds.Left, form.Bounds.Bottom - panel.Height ), panel.Location );
			}
		}
	}
}
