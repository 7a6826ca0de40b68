/*
 * Exercises the overlay's lifecycle and its language property through the Overlay test helper.
 * Start returns a shown, topmost canvas form, and a second Start replaces the first. Stop closes
 * the running form, and the helper's Closed counter records each closure the owner hears of. The
 * language test shows that the property only reads back once a form exists. It also shows that
 * setting it rereads the tooltips from a satellite resources file written beside the test.
 */
using System.IO;
using System.Resources;
using System.Windows.Forms;
using Xunit;

namespace MarkerTool.Tests
{
	public class MarkerTests
	{
		[Fact]
		public void StartShowsTheOverlayReplacesARunningOneAndStopTellsTheOwnerOnce()
		{
			using( Overlay overlay = new Overlay() )
			{
				MarkerToolCanvas first = overlay.Start();
				Assert.True( first.Visible && first.TopMost );
				Assert.Equal( Screen.PrimaryScreen.Bounds, first.Bounds );
				Assert.True( Overlay.Button( first, "Free Hand" ).Pushed );

				MarkerToolCanvas second = overlay.Start();
				Assert.NotSame( first, second );
				// The replaced form is polled until it hides, and only then is exactly one closure
				// expected.
				Overlay.Wait( () => !first.Visible );
				Assert.Equal( 1, overlay.Closed );

				overlay.Marker.Stop();
				Overlay.Wait( () => !second.Visible );
				// A second Stop with nothing running must not notify again, so Closed stays at 2.
				overlay.Marker.Stop();
				Assert.Equal( 2, overlay.Closed );
			}
		}

		[Fact]
		public void LanguageIsReadBackAndRereadsTheTooltips()
		{
			using( Overlay overlay = new Overlay() )
			{
				// Before Start there is no form, so setting fails with -1 and reading yields null.
				Assert.Equal( -1, overlay.Marker.SetProperty( MarkerToolCanvas.Property.Language, "en" ) );
				Assert.Null( overlay.Marker.GetProperty( MarkerToolCanvas.Property.Language, null ) );

				MarkerToolCanvas form = overlay.Start();
				Assert.Equal( "en", overlay.Marker.GetProperty( MarkerToolCanvas.Property.Language, null ) );
				Assert.Equal( "Free Hand", Overlay.ToolBar( form ).Buttons[ 7 ].ToolTipText );
				// A non-string value is rejected with -1.
				Assert.Equal( -1, overlay.Marker.SetProperty( MarkerToolCanvas.Property.Language, 7 ) );

				string file = Path.Combine( Directory.GetCurrentDirectory(), "StudyLocalization.de.resources" );
				// The German resources file is written into the working directory under the name
				// used for "de" and is deleted in finally so it cannot affect other tests.
				using( ResourceWriter writer = new ResourceWriter( file ) )
				{
					writer.AddResource( "ToolTipSelection", "Auswahl" );
					writer.AddResource( "ToolTipFreeHand", "Freihand" );
				}
				try
				{
					Assert.Equal( 0L, overlay.Marker.SetProperty( MarkerToolCanvas.Property.Language, "de" ) );
					Assert.Equal( "de", overlay.Marker.GetProperty( MarkerToolCanvas.Property.Language, null ) );
					Assert.Equal( "Auswahl", Overlay.ToolBar( form ).Buttons[ 1 ].ToolTipText );
					Assert.Equal( "Freihand", Overlay.ToolBar( form ).Buttons[ 7 ].ToolTipText );
					// Keys the language leaves out fall back to the neutral resources.
					Assert.Equal( "Line", Overlay.ToolBar( form ).Buttons[ 3 ].ToolTipText );
				}
				finally
				{
					File.Delete( file );
				}
			}
		}
	}
}
