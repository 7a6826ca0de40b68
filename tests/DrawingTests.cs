/*
 * Each test starts the overlay through Overlay, takes its canvas, picks a tool by clicking a
 * toolbar button or a menu item, and feeds drags straight into the canvas's mouse handlers. It
 * then reads back pixels from the canvas's own rendering. Disposing the Overlay stops the marker
 * and waits until the window is gone, so the next test captures a clean desktop.
 */
using System.Drawing;
using System.Windows.Forms;
using DrawControl;
using Xunit;

namespace MarkerTool.Tests
{
	/// <summary>
	/// Each tool through its toolbar button and mouse input on the canvas, checked on what the
	/// canvas paints: the default pen is red, 5 wide, over the black desktop of the display.
	/// </summary>
	public class DrawingTests
	{
		/// <summary>
		/// Compares ARGB values, because Color equality also compares names, so a read-back pixel
		/// never equals Color.Red.
		/// </summary>
		private static bool IsColor( Canvas canvas, Color color, int x, int y )
		{
			using( Bitmap painted = Overlay.Painted( canvas ) )
			{
				return painted.GetPixel( x, y ).ToArgb() == color.ToArgb();
			}
		}

		/// <summary>
		/// Arrow: atan2(100,200) is about 0.464 and the head size is 8+2*5=18, so one head side
		/// runs from (283,201) to (300,200) and crosses (288,201), about 6 pixels off the shaft.
		/// </summary>
		[Theory]
		[InlineData( "Line", 200, 150, 100, 200 )]
		[InlineData( "Arrow", 288, 201, 100, 200 )]
		[InlineData( "Rectangle", 100, 200, 200, 150 )]
		[InlineData( "Ellipse", 200, 100, 100, 100 )]
		[InlineData( "Free Hand", 150, 250, 200, 150 )]
		public void EachShapeToolDrawsWhatItsButtonNames( string tool, int paintedX, int paintedY, int blankX, int blankY )
		{
			using( Overlay overlay = new Overlay() )
			{
				MarkerToolCanvas form = overlay.Start();
				Canvas canvas = Overlay.Canvas( form );
				Overlay.Click( form, tool );
				Assert.True( Overlay.Button( form, tool ).Pushed );
				// Free hand goes through (200,400); the other tools keep the press and release points.
				Overlay.Drag( canvas, 100, 100, 200, 400, 300, 200 );
				Assert.True( IsColor( canvas, Color.Red, paintedX, paintedY ) );
				Assert.False( IsColor( canvas, Color.Red, blankX, blankY ) );
			}
		}

		[Fact]
		public void TextAndPointerStampAtTheClickedPoint()
		{
			using( Overlay overlay = new Overlay() )
			{
				MarkerToolCanvas form = overlay.Start();
				Canvas canvas = Overlay.Canvas( form );
				Overlay.Click( form, "Text" );
				Overlay.Drag( canvas, 100, 100 );
				TextBox box = (TextBox)canvas.Controls[ 0 ];
				// Text is set on the overlay's thread, which owns the box.
				canvas.Invoke( (MethodInvoker)delegate { box.Text = "WWWW"; } );
				// Enter reaches the box's KeyDown handler, which commits the text and removes the
				// box.
				Overlay.Raise( box, "OnKeyDown", new KeyEventArgs( Keys.Enter ) );
				Assert.Empty( canvas.Controls );
				using( Bitmap painted = Overlay.Painted( canvas ) )
				{
					int red = 0;
					for( int x = 100; x < 160; x++ )
					{
						for( int y = 100; y < 125; y++ )
						{
							red += painted.GetPixel( x, y ).ToArgb() == Color.Red.ToArgb() ? 1 : 0;
						}
					}
					Assert.True( red > 20 );
				}

				// A pointer choice activates the tool; the placeholder pointers are white 32x32.
				Overlay.Choose( form, "Pointer", 3 );
				Assert.True( Overlay.Button( form, "Pointer" ).Pushed );
				Overlay.Drag( canvas, 300, 300 );
				// The 32-pixel image stamped at (300,300) covers up to 331, so 330 is inside and
				// 334 outside.
				Assert.True( IsColor( canvas, Color.White, 330, 330 ) );
				Assert.False( IsColor( canvas, Color.White, 334, 334 ) );
			}
		}

		[Fact]
		public void ColorAndWidthChoicesReachTheNextGraphAndClearErasesIt()
		{
			using( Overlay overlay = new Overlay() )
			{
				MarkerToolCanvas form = overlay.Start();
				Canvas canvas = Overlay.Canvas( form );
				Overlay.Choose( form, "Color", 13 );
				Overlay.Choose( form, "Width", 9 );
				Overlay.Click( form, "Line" );
				Overlay.Drag( canvas, 100, 400, 300, 400 );
				// A 5-wide line on y=400 reaches only about 402, so red or blue at 404 shows the
				// width choice took effect.
				Assert.True( IsColor( canvas, Color.Blue, 200, 404 ) );

				Overlay.Click( form, "Clear" );
				Assert.False( IsColor( canvas, Color.Blue, 200, 400 ) );
			}
		}

		[Fact]
		public void SelectMovesTheGraphItIsPressedOn()
		{
			using( Overlay overlay = new Overlay() )
			{
				MarkerToolCanvas form = overlay.Start();
				Canvas canvas = Overlay.Canvas( form );
				Overlay.Click( form, "Rectangle" );
				Overlay.Drag( canvas, 100, 100, 200, 200 );
				Overlay.Click( form, "Select" );
				// A press on empty canvas picks nothing, so the drag moves nothing.
				Overlay.Drag( canvas, 400, 400, 450, 400 );
				Assert.True( IsColor( canvas, Color.Red, 100, 150 ) );

				// The press hits the left edge, and the two moves add up to 50, so the rectangle
				// now spans 150..250 by 100..200.
				Overlay.Drag( canvas, 100, 150, 120, 150, 150, 150 );
				Assert.False( IsColor( canvas, Color.Red, 100, 150 ) );
				Assert.True( IsColor( canvas, Color.Red, 150, 150 ) );
				Assert.True( IsColor( canvas, Color.Red, 250, 200 ) );
			}
		}
	}
}
