using System;
using System.Linq;
using System.Drawing;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using CMCCommon;
using DrawControl;
using MarkerTool;
using Xunit;

[assembly: CollectionBehavior( DisableTestParallelization = true )]

namespace MarkerTool.Tests
{
	/// <summary>
	/// The host's part in the tests: a Marker whose overlay runs on the display, with the owner
	/// counting its OnMarkerClosed calls.
	/// </summary>
	public class Overlay : IMarkerOwner, IDisposable
	{
		public int Closed;
		public Marker Marker;

		public Overlay()
		{
			Marker = new Marker( this );
		}

		public void OnMarkerClosed()
		{
			Interlocked.Increment( ref Closed );
		}

		/// <summary>
		/// Stops the overlay and waits until it has left the screen, which the next overlay
		/// captures.
		/// </summary>
		public void Dispose()
		{
			MarkerToolCanvas form = Form;
			Marker.Stop();
			if( form != null )
			{
				Wait( () => !form.Visible );
				Thread.Sleep( 300 );
			}
		}

		public MarkerToolCanvas Form
		{
			get { return (MarkerToolCanvas)typeof( Marker ).GetField( "canvas", BindingFlags.NonPublic | BindingFlags.Instance ).GetValue( Marker ); }
		}

		/// <summary>
		/// Starts the overlay and waits until it has loaded and been activated.
		/// </summary>
		public MarkerToolCanvas Start()
		{
			Marker.Start();
			MarkerToolCanvas form = Form;
			Wait( () => form.IsHandleCreated && Canvas( form ).BackgroundImage != null );
			return form;
		}

		public static void Wait( Func<bool> done )
		{
			for( int i = 0; i < 100 && !done(); i++ )
			{
				Thread.Sleep( 100 );
			}
			Assert.True( done() );
		}

		public static Canvas Canvas( Form form )
		{
			return form.Controls.OfType<Canvas>().Single();
		}

		public static ToolBar ToolBar( Form form )
		{
			return form.Controls.OfType<Panel>().Single().Controls.OfType<ToolBar>().Single();
		}

		public static ToolBarButton Button( Form form, string toolTip )
		{
			return ToolBar( form ).Buttons.Cast<ToolBarButton>().Single( b => b.ToolTipText == toolTip );
		}

		/// <summary>
		/// Runs a control's protected event method, such as OnMouseDown, on the overlay's thread.
		/// </summary>
		public static void Raise( Control control, string method, EventArgs e )
		{
			control.Invoke( (MethodInvoker)delegate
			{
				control.GetType().GetMethod( method, BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] { e.GetType() }, null ).Invoke( control, new object[] { e } );
			} );
		}

		public static void Click( Form form, string toolTip )
		{
			Raise( ToolBar( form ), "OnButtonClick", new ToolBarButtonClickEventArgs( Button( form, toolTip ) ) );
		}

		public static void Choose( Form form, string toolTip, int item )
		{
			form.Invoke( (MethodInvoker)delegate { Button( form, toolTip ).DropDownMenu.MenuItems[ item ].PerformClick(); } );
		}

		/// <summary>
		/// Presses the left button at the first point, moves through the others and releases it at
		/// the last.
		/// </summary>
		public static void Drag( Control control, params int[] xy )
		{
			Raise( control, "OnMouseDown", new MouseEventArgs( MouseButtons.Left, 1, xy[ 0 ], xy[ 1 ], 0 ) );
			for( int i = 2; i < xy.Length; i += 2 )
			{
				Raise( control, "OnMouseMove", new MouseEventArgs( MouseButtons.Left, 0, xy[ i ], xy[ i + 1 ], 0 ) );
			}
			Raise( control, "OnMouseUp", new MouseEventArgs( MouseButtons.Left, 1, xy[ xy.Length - 2 ], xy[ xy.Length - 1 ], 0 ) );
		}

		/// <summary>
		/// What the canvas paints, in its own coordinates.
		/// </summary>
		public static Bitmap Painted( Canvas canvas )
		{
			Bitmap bitmap = null;
			canvas.Invoke( (MethodInvoker)delegate
			{
				bitmap = new Bitmap( canvas.Width, canvas.Height );
				canvas.DrawToBitmap( bitmap, new Rectangle( 0, 0, canvas.Width, canvas.Height ) );
			} );
			return bitmap;
		}
	}
}
