/*
 * Shows a borderless, topmost form over the primary screen with a snapshot of the desktop as its
 * background, on which the user draws marks with a DrawControl Canvas. Start runs ShowDialog on a
 * new thread, so the form's message loop lives there; Stop and the Close button close it, and
 * Closing tells the IMarkerOwner. Each activation captures the desktop through GDI calls and
 * passes the bitmap to the canvas, and each deactivation hides the toolbar and minimizes the form.
 * A draggable toolbar panel picks the canvas tool. Owner-drawn drop-down menus for pointer, color
 * and width push their choice into the canvas and overwrite icon slots 7, 8 and 9 of the shared
 * toolbar image list. Tooltips are localized from a file-based resource set in the current
 * directory.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Resources;
using System.Threading;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using DrawControl;
using CMCCommon;

namespace MarkerTool
{
	/// <summary>
	/// A canvas where user can use some util tools to draw,write, and edit something on AML system.
	/// The util tools include a variety of line forms, geometry, free hand, text.
	/// </summary>
	public class MarkerToolCanvas : Form
	{
		/// <summary>
		/// Sits inside panelToolBar at (1,1); its buttons take icons from imageListToolBarIcons by
		/// ImageIndex, and slots 7, 8 and 9 of that list are replaced at run time to show the
		/// current pointer, color and width.
		/// </summary>
		private System.Windows.Forms.ToolBar toolBar;
		private System.Windows.Forms.Panel panelToolBar;
		private System.Windows.Forms.ContextMenu contextMenuWidths;
		private System.Windows.Forms.ContextMenu contextMenuColors;
		private System.Windows.Forms.ContextMenu contextMenuPointers;
		private System.Windows.Forms.ImageList imageListToolBarIcons;
		private System.Windows.Forms.ImageList imageListPointers16;
		private System.Windows.Forms.ImageList imageListPointers;
		private System.Windows.Forms.ImageList imageListColors;
		private System.Windows.Forms.ImageList imageListWidths;
		/// <summary>
		/// Styled as a separator but used as the drag handle: a left press inside its Rectangle
		/// starts moving panelToolBar.
		/// </summary>
		private System.Windows.Forms.ToolBarButton tbMoveToolbar;
		private System.Windows.Forms.ToolBarButton tbSelect;
		private System.Windows.Forms.ToolBarButton tbSeparator1;
		private System.Windows.Forms.ToolBarButton tbLine;
		private System.Windows.Forms.ToolBarButton tbArrow;
		private System.Windows.Forms.ToolBarButton tbRectangle;
		private System.Windows.Forms.ToolBarButton tbEllipse;
		private System.Windows.Forms.ToolBarButton tbFreeHand;
		private System.Windows.Forms.ToolBarButton tbSeparator2;
		private System.Windows.Forms.ToolBarButton tbText;
		private System.Windows.Forms.ToolBarButton tbPointer;
		private System.Windows.Forms.ToolBarButton tbSeparator3;
		private System.Windows.Forms.ToolBarButton tbColor;
		private System.Windows.Forms.ToolBarButton tbWidth;
		private System.Windows.Forms.ToolBarButton tbSeparator4;
		private System.Windows.Forms.ToolBarButton tbClear;
		private System.Windows.Forms.ToolBarButton tbSeparator5;
		private System.Windows.Forms.ToolBarButton tbMinimize;
		private System.Windows.Forms.ToolBarButton tbClose;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Runs ShowGUI, so ShowDialog and every form event run on this thread rather than on the
		/// caller's; Start replaces it with a fresh thread on each call.
		/// </summary>
		private Thread guiWorker;
		/// <summary>
		/// Gets OnMarkerClosed from the Closing handler.
		/// </summary>
		private IMarkerOwner markerOwner;
		/// <summary>
		/// Keys accepted by SetProperty and GetProperty; Language is the single member.
		/// </summary>
		public enum Property
		{
			Language
		}
		/// <summary>
		/// Drawing surface added to Controls; it receives the active tool, pen, font and pointer
		/// settings and the captured background image.
		/// </summary>
		private Canvas canvas;
		/// <summary>
		/// Set by Localize and used by setLocalCulture as the base name of the file-based
		/// resources.
		/// </summary>
		private string resourceName;
		/// <summary>
		/// Rebuilt on each setLocalCulture call; getLocalizedText reads every tooltip string
		/// through it.
		/// </summary>
		private ResourceManager resourceManager;
		private const string DEFAULT_LANGUAGE = "en";
		/// <summary>
		/// Null until the Language setter or Localize runs; Localize replaces null with
		/// DEFAULT_LANGUAGE.
		/// </summary>
		private string language;
		private const int SRCCOPY = 0x00CC0020; /* dest = source */ 

		/// <summary>
		/// These gdi32 and user32 imports are used by CaptureScreen and CaptureWindow to copy the
		/// desktop's pixels into a bitmap.
		/// </summary>
		[ DllImport( "gdi32.dll" ) ]
		private static extern bool BitBlt( 
			IntPtr hObject,				// Handle to Destination Image
			int nXDest,					// X 
			int nYDest,					// Y
			int nWidth,					// Width
			int nHeight,				// Height
			IntPtr hObjectSource,		// Handle to source image
			int nXSrc,					// X src
			int nYSrc,					// Y src
			int dwRop					// Raster operation code
			);
		[ DllImport( "gdi32.dll" ) ]
		private static extern IntPtr CreateCompatibleBitmap( 
			IntPtr hDC,    // device context
			int nWidth,    // bitmap width
			int nHeight    // bitmap height
			);
		[ DllImport( "gdi32.dll" ) ]
		private static extern IntPtr CreateCompatibleDC( 
			IntPtr hDC 
			);
		[ DllImport( "gdi32.dll" ) ]
		private static extern bool DeleteDC( 
			IntPtr hDC 
			);
		[ DllImport( "gdi32.dll" ) ]
		private static extern bool DeleteObject ( IntPtr hObject );
		[ DllImport( "gdi32.dll" ) ]
		private static extern IntPtr SelectObject( 
			IntPtr hDC, 
			IntPtr hObject 
			);
		[ DllImport( "user32.dll" ) ]
		private static extern IntPtr GetDesktopWindow();
		[ DllImport( "user32.dll" ) ]
		private static extern IntPtr GetWindowDC( IntPtr hWnd );
		[ DllImport( "user32.dll" ) ]
		private static extern IntPtr ReleaseDC( 
			IntPtr hWnd ,
			IntPtr hDC
			); 
		[ DllImport( "user32.dll" ) ]
		private static extern IntPtr GetWindowRect( 
			IntPtr hWnd,
			ref RECT rect 
			);
		/// <summary>
		/// Laid out like the Win32 RECT that GetWindowRect fills in screen coordinates; the field
		/// order must stay left, top, right, bottom for the marshalling to match.
		/// </summary>
		private struct RECT
		{
			public int left;
			public int top;
			public int right;
			public int bottom;
		}
		private const string FONT_FAMILY_MICROSOFTSANSSERIF	= "Microsoft Sans Serif";
	

		/// <summary>
		/// The setter runs Localize at once, which changes the UI culture of the calling thread and
		/// rewrites the tooltips when the resources load.
		/// </summary>
		public string Language
		{
			get
			{
				return language;
			}
			set
			{
				language = value;
				Localize();
			}
		}

		/// <summary>
		/// Drag state shared by the three toolbar mouse handlers: set on MouseDown over the handle,
		/// read on MouseMove, cleared on MouseUp.
		/// </summary>
		private bool draggingToolbar;
		/// <summary>
		/// Press position in toolBar client coordinates; MouseMove measures the displacement from
		/// it.
		/// </summary>
		private System.Drawing.Point draggingPoint;
		/// <summary>
		/// Cursor saved on a left press and restored on MouseUp.
		/// </summary>
		private System.Windows.Forms.Cursor previousCursor;

		/// <summary>
		/// InitializeComponent must run first, because the menu builders write into the image lists
		/// it loads and attach menus to its buttons. The form then takes the primary screen's
		/// bounds and parks the toolbar panel at the top right.
		/// </summary>
		public MarkerToolCanvas( IMarkerOwner owner )
		{
			InitializeComponent();
	
			Load				+= new EventHandler( MarkerToolCanvas_Load );
			Activated			+= new EventHandler( MarkerToolCanvas_Activated );
			Deactivate			+= new EventHandler( MarkerToolCanvas_Deactivate );
			Closing				+= new CancelEventHandler( MarkerToolCanvas_Closing );

			BuildContextMenuPointers();
			BuildContextMenuColors();
			BuildContextMenuWidths();

			toolBar.ButtonClick += new ToolBarButtonClickEventHandler( toolBar_ButtonClick );
			toolBar.MouseDown += new MouseEventHandler( toolBar_MouseDown );
			toolBar.MouseMove += new MouseEventHandler( toolBar_MouseMove );
			toolBar.MouseUp += new MouseEventHandler( toolBar_MouseUp );
      
			canvas = new Canvas();  
			canvas.GraphAdded				+= new GraphAddedHandler(canvas_GraphAdded); 
			canvas.GraphChanged				+= new GraphChangedHandler(canvas_GraphChanged); 
			canvas.PasteEnabled				+= new PasteEnabledHandler(canvas_PasteEnabled); 
			canvas.ShowContextMenu			+= new ContextMenuColorAndWidthHandler(canvas_ShowContextMenu); 
			canvas.UndoEnabled				+= new UndoEnabledHandler(canvas_UndoEnabled); 


			Controls.Add( canvas );

			Bounds = Screen.PrimaryScreen.Bounds;
			// With a 1920-pixel-wide screen at the origin and the 386-pixel toolbar, left is 1920
			// - 386 = 1534 and top is 0; Math.Abs turns negative coordinates positive.
			int left = Bounds.Right - toolBar.Width;
			int top = Bounds.Top;
			panelToolBar.Location = new System.Drawing.Point( Math.Abs( left ), Math.Abs( top ) );
			panelToolBar.BorderStyle = BorderStyle.FixedSingle;
			panelToolBar.Size = new System.Drawing.Size( toolBar.Size.Width + 6, toolBar.Height - 2 );
			toolBar.Location = new System.Drawing.Point( 1, 1 );

			this.markerOwner = owner;
			// Gives guiWorker a value before Start runs, so the Interrupt calls in Stop and
			// CommandClose have a thread object to act on.
			guiWorker = new Thread( new ThreadStart( ShowGUI ) );	
		}

		/// <summary>
		/// Starts a new thread that shows the form modally and returns without waiting; errors are
		/// swallowed and the result is 0 on every path.
		/// </summary>
		public long Start()
		{
			try
			{
				guiWorker = new Thread( new ThreadStart( ShowGUI ) );	
				guiWorker.Start();
			}
			catch( Exception )
			{
			}
			return 0;
		}
		public long Stop()
		{
			try
			{
				// True when the caller is not on the dialog's thread; BeginInvoke then queues
				// Close on that thread without waiting for it.
				if( InvokeRequired )
				{
					BeginInvoke( new MethodInvoker( Close ) );
				}
				else
				{
					Close();
				}
				// Close is handed to the dialog's own thread and raises Closing there, which notifies
				// the owner. Errors from both calls are ignored, and the result is always 0.
				guiWorker.Interrupt();
			}
			catch( Exception )
			{
			}
			return 0;
		}

		/// <summary>
		/// Returns 0, or -1 when the cast or the setter throws. A non-string value fails the cast
		/// and gives -1, while null casts to a null string, which Localize then replaces with "en".
		/// </summary>
		public long SetProperty( Property property, Object propertyValue )
		{
			long rc = 0;
			try
			{
				switch( property )
				{
				case Property.Language:
					Language = (string)propertyValue;
					break;       
				}
			}
			catch
			{
				rc = -1;
			}    
			return rc;
		}

		/// <summary>
		/// The propertyValue argument is not read; for Language it returns the current string,
		/// which is null before any localization has run.
		/// </summary>
		public Object GetProperty( Property property, Object propertyValue )
		{
			Object returnObject = null;
			switch( property )
			{
			case Property.Language:
				returnObject = language;
				break;
			}
			return returnObject;
		}
		
		/// <summary>
		/// Blocks the worker thread until the form closes.
		/// </summary>
		private void ShowGUI()
		{
			ShowDialog();
		}

		/// <summary>
		/// Designer layout: builds the toolbar with 19 buttons in order, loads the five image lists
		/// from embedded resources and makes the form borderless and topmost. The English tooltips
		/// set here are overwritten by LocalizeUITexts once the resources load.
		/// </summary>
		private void InitializeComponent()
		{ 
			components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager( typeof( MarkerToolCanvas ) );
			this.toolBar = new System.Windows.Forms.ToolBar();
			this.tbMoveToolbar = new System.Windows.Forms.ToolBarButton();
			this.tbSelect = new System.Windows.Forms.ToolBarButton();
			this.tbSeparator1 = new System.Windows.Forms.ToolBarButton();
			this.tbLine = new System.Windows.Forms.ToolBarButton();
			this.tbArrow = new System.Windows.Forms.ToolBarButton();
			this.tbRectangle = new System.Windows.Forms.ToolBarButton();
			this.tbEllipse = new System.Windows.Forms.ToolBarButton();
			this.tbFreeHand = new System.Windows.Forms.ToolBarButton();
			this.tbSeparator2 = new System.Windows.Forms.ToolBarButton();
			this.tbText = new System.Windows.Forms.ToolBarButton();
			this.tbPointer = new System.Windows.Forms.ToolBarButton();
			this.tbSeparator3 = new System.Windows.Forms.ToolBarButton();
			this.tbColor = new System.Windows.Forms.ToolBarButton();
			this.tbWidth = new System.Windows.Forms.ToolBarButton();
			this.tbSeparator4 = new System.Windows.Forms.ToolBarButton();
			this.tbClear = new System.Windows.Forms.ToolBarButton();
			this.tbSeparator5 = new System.Windows.Forms.ToolBarButton();
			this.tbMinimize = new System.Windows.Forms.ToolBarButton();
			this.tbClose = new System.Windows.Forms.ToolBarButton();
			this.imageListToolBarIcons = new System.Windows.Forms.ImageList( this.components );
			this.contextMenuWidths = new System.Windows.Forms.ContextMenu();
			this.contextMenuColors = new System.Windows.Forms.ContextMenu();
			this.contextMenuPointers = new System.Windows.Forms.ContextMenu();
			this.imageListPointers16 = new System.Windows.Forms.ImageList( this.components );
			this.imageListPointers = new System.Windows.Forms.ImageList( this.components );
			this.imageListColors = new System.Windows.Forms.ImageList( this.components );
			this.imageListWidths = new System.Windows.Forms.ImageList( this.components );
			this.panelToolBar = new System.Windows.Forms.Panel();
			this.panelToolBar.SuspendLayout();
			this.SuspendLayout();
	
			// 
			// toolBar
			// 
			this.toolBar.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.toolBar.Appearance = System.Windows.Forms.ToolBarAppearance.Flat;
			this.toolBar.Buttons.AddRange( new System.Windows.Forms.ToolBarButton[] {
																						 this.tbMoveToolbar,
																						 this.tbSelect,
																						 this.tbSeparator1,
																						 this.tbLine,
																						 this.tbArrow,
																						 this.tbRectangle,
																						 this.tbEllipse,
																						 this.tbFreeHand,
																						 this.tbSeparator2,
																						 this.tbText,
																						 this.tbPointer,
																						 this.tbSeparator3,
																						 this.tbColor,
																						 this.tbWidth,
																						 this.tbSeparator4,
																						 this.tbClear,
																						 this.tbSeparator5,
																						 this.tbMinimize,
																						 this.tbClose
																					 } );
			this.toolBar.ButtonSize = new System.Drawing.Size( 16, 16 );
			this.toolBar.Divider = false;
			this.toolBar.Dock = System.Windows.Forms.DockStyle.None;
			this.toolBar.DropDownArrows = true;
			this.toolBar.ImageList = this.imageListToolBarIcons;
			this.toolBar.Location = new System.Drawing.Point( 1, 1 );
			this.toolBar.Name = "toolBar";
			this.toolBar.ShowToolTips = true;
			this.toolBar.Size = new System.Drawing.Size( 386, 26 );
			this.toolBar.TabIndex = 2;
			// 
			// tbMoveToolbar
			// 
			this.tbMoveToolbar.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// tbSelect
			// 
			this.tbSelect.ImageIndex = 0;
			this.tbSelect.ToolTipText = "Select";
			// 
			// tbSeparator1
			// 
			this.tbSeparator1.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// tbLine
			// 
			this.tbLine.ImageIndex = 1;
			this.tbLine.ToolTipText = "Line";
			// 
			// tbArrow
			// 
			this.tbArrow.ImageIndex = 2;
			this.tbArrow.ToolTipText = "Arrow";
			// 
			// tbRectangle
			// 
			this.tbRectangle.ImageIndex = 3;
			this.tbRectangle.ToolTipText = "Rectangle";
			// 
			// tbEllipse
			// 
			this.tbEllipse.ImageIndex = 4;
			this.tbEllipse.ToolTipText = "Ellipse";
			// 
			// tbFreeHand
			// 
			this.tbFreeHand.ImageIndex = 5;
			this.tbFreeHand.Pushed = true;
			this.tbFreeHand.ToolTipText = "Free Hand";
			// 
			// tbSeparator2
			// 
			this.tbSeparator2.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// tbText
			// 
			this.tbText.ImageIndex = 6;
			this.tbText.ToolTipText = "Text";
			// 
			// tbPointer
			// 
			this.tbPointer.ImageIndex = 7;
			this.tbPointer.Style = System.Windows.Forms.ToolBarButtonStyle.DropDownButton;
			this.tbPointer.ToolTipText = "Pointer";
			// 
			// tbSeparator3
			// 
			this.tbSeparator3.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// tbColor
			// 
			this.tbColor.ImageIndex = 8;
			this.tbColor.Style = System.Windows.Forms.ToolBarButtonStyle.DropDownButton;
			this.tbColor.ToolTipText = "Color";
			// 
			// tbWidth
			// 
			this.tbWidth.ImageIndex = 9;
			this.tbWidth.Style = System.Windows.Forms.ToolBarButtonStyle.DropDownButton;
			this.tbWidth.ToolTipText = "Width";
			// 
			// tbSeparator4
			// 
			this.tbSeparator4.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// tbClear
			// 
			this.tbClear.ImageIndex = 10;
			this.tbClear.ToolTipText = "Clear";
			// 
			// tbSeparator5
			// 
			this.tbSeparator5.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// tbMinimize
			// 
			this.tbMinimize.ImageIndex = 11;
			this.tbMinimize.ToolTipText = "Minimize";
			// 
			// tbClose
			// 
			this.tbClose.ImageIndex = 12;
			this.tbClose.ToolTipText = "Close";
			// 
			// imageListToolBarIcons
			// 
			this.imageListToolBarIcons.ImageSize = new System.Drawing.Size( 16, 16 );
			this.imageListToolBarIcons.ImageStream = ( (System.Windows.Forms.ImageListStreamer)( resources.GetObject( "imageListToolBarIcons.ImageStream" ) ) );
			this.imageListToolBarIcons.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// imageListPointers16
			// 
			this.imageListPointers16.ImageSize = new System.Drawing.Size( 16, 16 );
			this.imageListPointers16.ImageStream = ( (System.Windows.Forms.ImageListStreamer)( resources.GetObject( "imageListPointers16.ImageStream" ) ) );
			this.imageListPointers16.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// imageListPointers
			// 
			this.imageListPointers.ImageSize = new System.Drawing.Size( 32, 32 );
			this.imageListPointers.ImageStream = ( (System.Windows.Forms.ImageListStreamer)( resources.GetObject( "imageListPointers.ImageStream" ) ) );
			this.imageListPointers.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// imageListColors
			// 
			this.imageListColors.ImageSize = new System.Drawing.Size( 16, 16 );
			this.imageListColors.ImageStream = ( (System.Windows.Forms.ImageListStreamer)( resources.GetObject( "imageListColors.ImageStream" ) ) );
			this.imageListColors.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// imageListWidths
			// 
			this.imageListWidths.ImageSize = new System.Drawing.Size( 16, 16 );
			this.imageListWidths.ImageStream = ( (System.Windows.Forms.ImageListStreamer)( resources.GetObject( "imageListWidths.ImageStream" ) ) );
			this.imageListWidths.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// panelToolBar
			// 
			this.panelToolBar.BackColor = System.Drawing.Color.FromArgb( 103, 161, 219 );
			this.panelToolBar.Controls.Add( this.toolBar );
			this.panelToolBar.Location = new System.Drawing.Point( 96, 24 );
			this.panelToolBar.Name = "panelToolBar";
			this.panelToolBar.Size = new System.Drawing.Size( 390, 30 );
			this.panelToolBar.TabIndex = 3;
			// 
			// MarkerToolCanvas
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size( 5, 13 );
			this.ClientSize = new System.Drawing.Size( 500, 500 );
			this.ControlBox = false;
			this.Controls.Add( this.panelToolBar );
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Icon = ( (System.Drawing.Icon)( resources.GetObject( "$this.Icon" ) ) );
			this.Name = "MarkerToolCanvas";
			this.Text = "Marker";
			this.TopMost = true;
			this.panelToolBar.ResumeLayout( false );
			this.ResumeLayout( false );

		}

		/// <summary>
		/// Repeats the constructor's full-screen layout, then localizes and sets the canvas
		/// defaults. The default color icon comes from imageListColors slot 16, which matches
		/// palette entry 16, (255,0,0), the value of Color.Red.
		/// </summary>
		private void MarkerToolCanvas_Load( object sender, EventArgs e )
		{
			TopMost = true;
			WindowState = FormWindowState.Normal;
			Bounds = Screen.PrimaryScreen.Bounds;
			int left = Bounds.Right - toolBar.Width;
			int top = Bounds.Top;
			panelToolBar.Location = new System.Drawing.Point( Math.Abs( left ), Math.Abs( top ) );
			panelToolBar.BorderStyle = BorderStyle.FixedSingle;
			panelToolBar.Size = new System.Drawing.Size( toolBar.Size.Width + 6, toolBar.Height + 2 );
			toolBar.Location = new System.Drawing.Point( 1, 1 );

			Localize();
      
			canvas.Initialize();
			canvas.Type = Canvas.OwnerType.Tool;
      
			canvas.SetPointerImage( imageListPointers.Images[ 0 ], true );
			canvas.SetPenColor( Color.Red, true );
			imageListToolBarIcons.Images[ 8 ] = imageListColors.Images[ 16 ];
			canvas.SetPenWidth( 5, true );
			// Width icons are indexed by width minus one, so width 5 shows imageListWidths image
			// 4, the same rule ClickWidthItems uses.
			imageListToolBarIcons.Images[ 9 ] = imageListWidths.Images[ 4 ];
      
			canvas.SetFontFamily( FontFamily.GenericSansSerif, true );
			canvas.SetFontSize( 12, true );
			canvas.SetFontStyle( FontStyle.Regular, true );

			// Each tool button's pushed state mirrors whether its tool is the canvas's ActiveUtil;
			// this block recurs wherever the active tool can change.
			tbSelect.Pushed = ( canvas.ActiveUtil == Canvas.UtilType.Select );
			tbLine.Pushed = ( canvas.ActiveUtil == Canvas.UtilType.Line );
			tbArrow.Pushed = ( canvas.ActiveUtil == Canvas.UtilType.Arrow );
			tbRectangle.Pushed = ( canvas.ActiveUtil == Canvas.UtilType.Rectangle );
			tbEllipse.Pushed = ( canvas.ActiveUtil == Canvas.UtilType.Ellipse );
			tbFreeHand.Pushed = ( canvas.ActiveUtil == Canvas.UtilType.FreeHand );
			tbText.Pushed = ( canvas.ActiveUtil == Canvas.UtilType.Text );
			tbPointer.Pushed = ( canvas.ActiveUtil == Canvas.UtilType.Pointer );

			// Moves the origin in by one pixel and shrinks the size by one: a 1920x1080 screen at
			// (0,0) gives (1,1) with size 1919x1079, so the right and bottom edges stay at 1920
			// and 1080.
			System.Drawing.Rectangle screenRect = new Rectangle(Bounds.X, Bounds.Y, Bounds.Width, Bounds.Height);
			screenRect.X += 1;
			screenRect.Y += 1;
			screenRect.Width -= 1;
			screenRect.Height -= 1;
			canvas.OwnerBounds = screenRect;
		}

		/// <summary>
		/// Takes a fresh desktop snapshot on each activation and passes it to the canvas as its
		/// background, then shows the toolbar and restores the full-screen bounds.
		/// </summary>
		private void MarkerToolCanvas_Activated( object sender, System.EventArgs e )
		{
			Image image = CaptureScreen();
			canvas.SetBackgroundImage( image, false, false );
			toolBar.Show();
			this.Bounds = Screen.PrimaryScreen.Bounds;
		}

		/// <summary>
		/// CommandMinimize reaches this handler through OnDeactivate as well as through real
		/// deactivation.
		/// </summary>
		private void MarkerToolCanvas_Deactivate( object sender, System.EventArgs e )
		{
			toolBar.Hide();
			WindowState = FormWindowState.Minimized;
		}

		/// <summary>
		/// Errors from the owner are swallowed and Cancel is never set, so the close goes ahead.
		/// </summary>
		private void MarkerToolCanvas_Closing( object sender, CancelEventArgs e )
		{
			try
			{
				markerOwner.OnMarkerClosed();
			}
			catch( Exception )
			{
			}
		}

		/// <summary>
		/// Adds eight owner-drawn items, one per pointer image; each item's Index picks the
		/// 32-pixel image drawn in the menu and its 16-pixel twin shown on the button.
		/// </summary>
		private void BuildContextMenuPointers()
		{
			for( int i = 0; i < 8; i++ )
			{
				MenuItem menuItem = new MenuItem();
				menuItem.OwnerDraw = true;
				menuItem.DrawItem += new DrawItemEventHandler( DrawPointerItems );
				menuItem.MeasureItem += new MeasureItemEventHandler( MeasurePointerItems );
				menuItem.Click += new EventHandler( ClickPointerItems );
				contextMenuPointers.MenuItems.Add( menuItem );
			}
			imageListToolBarIcons.Images[ 7 ] = imageListPointers16.Images[ 0 ];
			tbPointer.ImageIndex = 7;
			tbPointer.DropDownMenu = contextMenuPointers;
			toolBar.Refresh();
		}

		/// <summary>
		/// Item height 32 matches the 32x32 images in imageListPointers.
		/// </summary>
		private void MeasurePointerItems( object sender, System.Windows.Forms.MeasureItemEventArgs e )
		{
			e.ItemHeight = 32;
			e.ItemWidth = 20;
		}

		/// <summary>
		/// Fills the item with the highlight color while selected and the control color otherwise,
		/// then draws the pointer image at Index into a 32x32 square at the item's top-left; each
		/// case of the switch draws the same way.
		/// </summary>
		private void DrawPointerItems( object sender, System.Windows.Forms.DrawItemEventArgs e )
		{
			Rectangle rect = new Rectangle( e.Bounds.X, e.Bounds.Y, 32, 32 );
			MenuItem item = (MenuItem)sender;

			Brush brush;
			if( ( e.State & DrawItemState.Selected ) == 0 )
			{
				brush = new SolidBrush( SystemColors.Control );
			}
			else
			{
				brush = new SolidBrush( SystemColors.Highlight );
			}
      
			e.Graphics.FillRectangle( brush, e.Bounds );
      
			switch( item.Index )
			{
				case 0:
					e.Graphics.DrawImage( imageListPointers.Images[ item.Index ], rect );
					break;
				case 1:
					e.Graphics.DrawImage( imageListPointers.Images[ item.Index ], rect );
					break;
				case 2:
					e.Graphics.DrawImage( imageListPointers.Images[ item.Index ], rect );
					break;
				case 3:
					e.Graphics.DrawImage( imageListPointers.Images[ item.Index ], rect );
					break;
				case 4:
					e.Graphics.DrawImage( imageListPointers.Images[ item.Index ], rect );
					break;
				case 5:
					e.Graphics.DrawImage( imageListPointers.Images[ item.Index ], rect );
					break;
				case 6:
					e.Graphics.DrawImage( imageListPointers.Images[ item.Index ], rect );
					break;
				case 7:
					e.Graphics.DrawImage( imageListPointers.Images[ item.Index ], rect );
					break;
			}

			brush.Dispose();
		}

		/// <summary>
		/// Shows the 16-pixel image on the button and gives the canvas the 32-pixel image at the
		/// same index, then activates the Pointer tool. Since the menu click runs this handler
		/// instead of toolBar_ButtonClick, it refreshes the pushed states itself.
		/// </summary>
		private void ClickPointerItems( object sender, EventArgs e )
		{
			MenuItem item = (MenuItem)sender;
			imageListToolBarIcons.Images[ 7 ] = imageListPointers16.Images[ item.Index ];
			tbPointer.ImageIndex = 7;
			canvas.SetPointerImage( imageListPointers.Images[ item.Index ], true );
			canvas.SetActiveUtil( Canvas.UtilType.Pointer );
			toolBar.Refresh();
			tbSelect.Pushed = ( canvas.ActiveUtil == Canvas.UtilType.Select );
			tbLine.Pushed = ( canvas.ActiveUtil == Canvas.UtilType.Line );
			tbArrow.Pushed = ( canvas.ActiveUtil == Canvas.UtilType.Arrow );
			tbRectangle.Pushed = ( canvas.ActiveUtil == Canvas.UtilType.Rectangle );
			tbEllipse.Pushed = ( canvas.ActiveUtil == Canvas.UtilType.Ellipse );
			tbFreeHand.Pushed = ( canvas.ActiveUtil == Canvas.UtilType.FreeHand );
			tbText.Pushed = ( canvas.ActiveUtil == Canvas.UtilType.Text );
			tbPointer.Pushed = ( canvas.ActiveUtil == Canvas.UtilType.Pointer );
		}

		/// <summary>
		/// Five passes of eight items build 40 items, indexes 0 to 39, matching the 40 palette
		/// colors and the imageListColors slots. Break on the first item of each pass starts a new
		/// menu column, so index 8, (128,0,0), heads the second column.
		/// </summary>
		private void BuildContextMenuColors()
		{
			for( int i = 0; i < 5; i++ )
			{
				MenuItem menuItemBlack = new MenuItem();
				menuItemBlack.OwnerDraw = true;
				menuItemBlack.DrawItem += new DrawItemEventHandler( DrawItems );
				menuItemBlack.MeasureItem += new MeasureItemEventHandler( MeasureItems );
				menuItemBlack.Click += new EventHandler( ClickItems );
				contextMenuColors.MenuItems.Add( menuItemBlack );
				menuItemBlack.Break = true;

				MenuItem menuItemBrown = new MenuItem();
				menuItemBrown.OwnerDraw = true;
				menuItemBrown.DrawItem += new DrawItemEventHandler( DrawItems );
				menuItemBrown.MeasureItem += new MeasureItemEventHandler( MeasureItems );
				menuItemBrown.Click += new EventHandler( ClickItems );
				contextMenuColors.MenuItems.Add( menuItemBrown );

				MenuItem menuItemOliveGreen = new MenuItem();
				menuItemOliveGreen.OwnerDraw = true;
				menuItemOliveGreen.DrawItem += new DrawItemEventHandler( DrawItems );
				menuItemOliveGreen.MeasureItem += new MeasureItemEventHandler( MeasureItems );
				menuItemOliveGreen.Click += new EventHandler( ClickItems );
				contextMenuColors.MenuItems.Add( menuItemOliveGreen );

				MenuItem menuItemDarkGreen = new MenuItem();
				menuItemDarkGreen.OwnerDraw = true;
				menuItemDarkGreen.DrawItem += new DrawItemEventHandler( DrawItems );
				menuItemDarkGreen.MeasureItem += new MeasureItemEventHandler( MeasureItems );
				menuItemDarkGreen.Click += new EventHandler( ClickItems );
				contextMenuColors.MenuItems.Add( menuItemDarkGreen );

				MenuItem menuItemDarkTeal = new MenuItem();
				menuItemDarkTeal.OwnerDraw = true;
				menuItemDarkTeal.DrawItem += new DrawItemEventHandler( DrawItems );
				menuItemDarkTeal.MeasureItem += new MeasureItemEventHandler( MeasureItems );
				menuItemDarkTeal.Click += new EventHandler( ClickItems );
				contextMenuColors.MenuItems.Add( menuItemDarkTeal );

				MenuItem menuItemDarkBlue = new MenuItem();
				menuItemDarkBlue.OwnerDraw = true;
				menuItemDarkBlue.DrawItem += new DrawItemEventHandler( DrawItems );
				menuItemDarkBlue.MeasureItem += new MeasureItemEventHandler( MeasureItems );
				menuItemDarkBlue.Click += new EventHandler( ClickItems );
				contextMenuColors.MenuItems.Add( menuItemDarkBlue );

				MenuItem menuItemIndigo = new MenuItem();
				menuItemIndigo.OwnerDraw = true;
				menuItemIndigo.DrawItem += new DrawItemEventHandler( DrawItems );
				menuItemIndigo.MeasureItem += new MeasureItemEventHandler( MeasureItems );
				menuItemIndigo.Click += new EventHandler( ClickItems );
				contextMenuColors.MenuItems.Add( menuItemIndigo );

				MenuItem menuItemGray80 = new MenuItem();
				menuItemGray80.OwnerDraw = true;
				menuItemGray80.DrawItem += new DrawItemEventHandler( DrawItems );
				menuItemGray80.MeasureItem += new MeasureItemEventHandler( MeasureItems );
				menuItemGray80.Click += new EventHandler( ClickItems );
				contextMenuColors.MenuItems.Add( menuItemGray80 );
			}

			// Initial color icon; MarkerToolCanvas_Load later replaces it with slot 16 to match
			// the red default pen.
			imageListToolBarIcons.Images[ 8 ] = imageListColors.Images[ 0 ];
			tbColor.DropDownMenu = contextMenuColors;
			tbColor.ImageIndex = 8;
			toolBar.Refresh();
		}

		/// <summary>
		/// Palette indexed by menu item Index in DrawItems and ClickItems; imageListColors is
		/// indexed the same way, so the two must keep the same order.
		/// </summary>
		private Color[] color = 
			{ 
				Color.FromArgb( 0, 0, 0 ),                                                                                               
				Color.FromArgb( 153, 51, 0 ),                                                                                            
				Color.FromArgb( 51, 51, 0 ),                                                                                             
				Color.FromArgb( 0, 51, 0 ),                                                                                          
				Color.FromArgb( 0, 51, 102 ),                                                                                            
				Color.FromArgb( 0, 0, 128 ),
				Color.FromArgb( 51, 51, 153 ),
				Color.FromArgb( 51, 51, 51 ),
				Color.FromArgb( 128, 0, 0 ),
				Color.FromArgb( 255, 102, 0 ),
				Color.FromArgb( 128, 128, 0 ),
				Color.FromArgb( 0, 128, 0 ),
				Color.FromArgb( 0, 128, 128 ),
				Color.FromArgb( 0, 0, 255 ),
				Color.FromArgb( 102, 102, 153 ),
				Color.FromArgb( 128, 128, 128 ),
				Color.FromArgb( 255, 0, 0 ),
				Color.FromArgb( 255, 153, 0 ),
				Color.FromArgb( 153, 204, 0 ),
				Color.FromArgb( 51, 153, 102 ),
				Color.FromArgb( 51, 204, 204 ),
				Color.FromArgb( 51, 102, 255 ),
				Color.FromArgb( 128, 0, 128 ),
				Color.FromArgb( 153, 153, 153 ),
				Color.FromArgb( 255, 0, 255 ),
				Color.FromArgb( 255, 204, 0 ),
				Color.FromArgb( 255, 255, 0 ),
				Color.FromArgb( 0, 255, 0 ),
				Color.FromArgb( 0, 255, 255 ),
				Color.FromArgb( 0, 204, 255 ),
				Color.FromArgb( 153, 51, 102 ),
				Color.FromArgb( 192, 192, 192 ),
				Color.FromArgb( 255, 153, 204 ),
				Color.FromArgb( 255, 204, 153 ),
				Color.FromArgb( 255, 255, 153 ),
				Color.FromArgb( 204, 255, 204 ),
				Color.FromArgb( 204, 255, 255 ),
				Color.FromArgb( 153, 204, 255 ),
				Color.FromArgb( 204, 153, 255 ),
				Color.FromArgb( 255, 255, 255 )
			};

		/// <summary>
		/// Height 16 matches the 16-pixel cell that DrawItems paints.
		/// </summary>
		private void MeasureItems( object sender, System.Windows.Forms.MeasureItemEventArgs e )
		{
			e.ItemHeight = 16;
			e.ItemWidth = 1;
		}

		/// <summary>
		/// The background cell is 16x16, starting 4 pixels left of the item's bounds, and the
		/// swatch is 14x14 inset by one pixel: bounds at (10,20) give a cell from x 6 to 22 and a
		/// swatch from x 7 to 21 and y 21 to 35.
		/// </summary>
		private void DrawItems( object sender, System.Windows.Forms.DrawItemEventArgs e )
		{
			Rectangle rect = new Rectangle( e.Bounds.X - 3, e.Bounds.Y + 1, 14, 14 );
			MenuItem item = (MenuItem)sender;
			
			// Background.
			Brush brush;		
			if( ( e.State & DrawItemState.Selected ) == 0 )
			{
				brush = new SolidBrush( SystemColors.Control );
			}
			else
			{
				brush = new SolidBrush( SystemColors.Highlight );
			}
			e.Graphics.FillRectangle( brush, new Rectangle( e.Bounds.X - 4, e.Bounds.Y, 16, 16 ) );
			brush.Dispose();

			// Color.
			Brush colorBrush = new SolidBrush( color[ item.Index ] );
			e.Graphics.FillRectangle( colorBrush, rect );
			colorBrush.Dispose();
		}

		/// <summary>
		/// The same Index selects the pen color and the icon copied into toolbar slot 8; resetting
		/// ImageIndex and refreshing repaints the button with the new image.
		/// </summary>
		private void ClickItems( object sender, EventArgs e )
		{
			MenuItem item = (MenuItem)sender;
			Color penColor = color[ item.Index ];
			canvas.SetPenColor( penColor, true );
			imageListToolBarIcons.Images[ 8 ] = imageListColors.Images[ item.Index ];
			tbColor.ImageIndex = 8;
			toolBar.Refresh();
		}

		/// <summary>
		/// Ten items whose Index i stands for a pen width of i + 1, giving widths 1 to 10.
		/// </summary>
		private void BuildContextMenuWidths()
		{
			for( int i = 0; i < 10; i++ )
			{
				MenuItem menuItem = new MenuItem();
				menuItem.OwnerDraw = true;
				menuItem.DrawItem += new DrawItemEventHandler( DrawWidthItems );
				menuItem.MeasureItem += new MeasureItemEventHandler( MeasureWidthItems );
				menuItem.Click += new EventHandler( ClickWidthItems );
				contextMenuWidths.MenuItems.Add( menuItem );
			}
			imageListToolBarIcons.Images[ 9 ] = imageListWidths.Images[ 0 ];
			tbWidth.DropDownMenu = contextMenuWidths;
			tbWidth.ImageIndex = 9;
			toolBar.Refresh();
		}

		private void MeasureWidthItems( object sender, System.Windows.Forms.MeasureItemEventArgs e )
		{
			e.ItemHeight = 20;
			e.ItemWidth = 20;
		}

		/// <summary>
		/// Draws a horizontal line Index + 1 pixels thick through the middle of the inset
		/// rectangle, black normally and white on the highlight. A 20-pixel-high item at y 0 gives
		/// rect.Y 1, height 18 and middle 9, so the line sits at y 19 - 9 = 10.
		/// </summary>
		private void DrawWidthItems( object sender, System.Windows.Forms.DrawItemEventArgs e )
		{
			Rectangle rect = new Rectangle( e.Bounds.X, e.Bounds.Y + 1, e.Bounds.Width - 2, e.Bounds.Height - 2 );
			MenuItem item = (MenuItem)sender;

			Brush brush;
			Pen pen;
			if( ( e.State & DrawItemState.Selected ) == 0 )
			{
				pen = new Pen( Color.Black, item.Index + 1 );
				brush = new SolidBrush( SystemColors.Control );
			}
			else
			{
				pen = new Pen( Color.White, item.Index + 1 );
				brush = new SolidBrush( SystemColors.Highlight );
			}

			e.Graphics.FillRectangle( brush, e.Bounds );
			brush.Dispose();

			int lineMiddleHeight = rect.Height / 2;
			int lineBottom = rect.Bottom - lineMiddleHeight;
			e.Graphics.DrawLine( pen, new Point( rect.X + 4, lineBottom ), new Point( rect.X + rect.Width - 2, lineBottom ) );
			pen.Dispose();
		}

		/// <summary>
		/// The third item has Index 2, so it sets width 3 and shows imageListWidths image 2.
		/// </summary>
		private void ClickWidthItems( object sender, EventArgs e )
		{
			MenuItem item = (MenuItem)sender;
			int penWidth = item.Index + 1;
			canvas.SetPenWidth( penWidth, true );
			imageListToolBarIcons.Images[ 9 ] = imageListWidths.Images[ penWidth - 1 ];
			tbWidth.ImageIndex = 9;
			toolBar.Refresh();
		}

		/// <summary>
		/// Color and width have no branch, so clicking their main part changes nothing but the
		/// refresh of the pushed states below. Pointer reactivates the tool with whatever pointer
		/// image was last set on the canvas.
		/// </summary>
		private void toolBar_ButtonClick( object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e )
		{
			if( e.Button == tbSelect )
			{
				CommandSelect();
			}
			else if( e.Button == tbLine )
			{
				CommandLine();
			}
			else if( e.Button == tbArrow )
			{
				CommandArrow();
			}
			else if( e.Button == tbRectangle )
			{
				CommandRectangle();
			}
			else if( e.Button == tbEllipse )
			{
				CommandEllipse();
			}
			else if( e.Button == tbFreeHand )
			{
				CommandFreeHand();
			}
			else if( e.Button == tbText )
			{
				CommandText();
			}
			else if( e.Button == tbPointer )
			{
				CommandPointer();
			}
			else if( e.Button == tbClear )
			{
				CommandClear();
			}
			else if( e.Button == tbMinimize )
			{
				CommandMinimize();
			}
			else if( e.Button == tbClose )
			{
				CommandClose();
			}

			tbSelect.Pushed = ( canvas.ActiveUtil == Canvas.UtilType.Select );
			tbLine.Pushed = ( canvas.ActiveUtil == Canvas.UtilType.Line );
			tbArrow.Pushed = ( canvas.ActiveUtil == Canvas.UtilType.Arrow );
			tbRectangle.Pushed = ( canvas.ActiveUtil == Canvas.UtilType.Rectangle );
			tbEllipse.Pushed = ( canvas.ActiveUtil == Canvas.UtilType.Ellipse );
			tbFreeHand.Pushed = ( canvas.ActiveUtil == Canvas.UtilType.FreeHand );
			tbText.Pushed = ( canvas.ActiveUtil == Canvas.UtilType.Text );
			tbPointer.Pushed = ( canvas.ActiveUtil == Canvas.UtilType.Pointer );
		}

		private void CommandSelect()
		{
			canvas.SetActiveUtil( Canvas.UtilType.Select );
		}

		private void CommandLine()
		{
			canvas.SetActiveUtil( Canvas.UtilType.Line );
		}
	
		private void CommandArrow()
		{
			canvas.SetActiveUtil( Canvas.UtilType.Arrow );
		}
	
		private void CommandRectangle()
		{
			canvas.SetActiveUtil( Canvas.UtilType.Rectangle );
		}
	
		private void CommandEllipse()
		{
			canvas.SetActiveUtil( Canvas.UtilType.Ellipse );
		}
	
		private void CommandFreeHand()
		{
			canvas.SetActiveUtil( Canvas.UtilType.FreeHand );
		}
		
		private void CommandText()
		{
			canvas.SetActiveUtil( Canvas.UtilType.Text );
		}
		
		private void CommandPointer()
		{
			canvas.SetActiveUtil( Canvas.UtilType.Pointer );
		}
		
		/// <summary>
		/// Empties the canvas's graph list, then repaints so the removed marks disappear.
		/// </summary>
		private void CommandClear()
		{
			canvas.ClearGraphList();
			canvas.Refresh();
		}
		
		/// <summary>
		/// Raises Deactivate directly, so the same handler hides the toolbar and minimizes the
		/// form.
		/// </summary>
		private void CommandMinimize()
		{
			OnDeactivate( new EventArgs() );
		}

		/// <summary>
		/// Runs on the dialog's thread from a toolbar click, so Close is called directly; Closing
		/// then notifies the owner.
		/// </summary>
		private void CommandClose()
		{
			try
			{
				Close();
				guiWorker.Interrupt();
			}
			catch( Exception )
			{
			}
		}

		/// <summary>
		/// The press point is in toolBar client coordinates; a drag starts when the point falls
		/// inside the handle button's rectangle.
		/// </summary>
		private void toolBar_MouseDown( object sender, System.Windows.Forms.MouseEventArgs e )
		{
			if( e.Button == MouseButtons.Left )
			{
				previousCursor = System.Windows.Forms.Cursor.Current;
				draggingPoint = new Point( e.X, e.Y );
				if( tbMoveToolbar.Rectangle.Contains( draggingPoint ) )
				{
					draggingToolbar = true;
					System.Windows.Forms.Cursor.Current = Cursors.SizeAll;
				}
			}
		}

		/// <summary>
		/// draggingPoint is never updated because the panel moves with the mouse, so the pointer
		/// stays near the same toolbar-relative spot: grabbed at (4,10) and moved to (24,15), the
		/// panel shifts by (20,5).
		/// </summary>
		private void toolBar_MouseMove( object sender, System.Windows.Forms.MouseEventArgs e )
		{
			Point point = new Point( e.X, e.Y );
			Point displacement;

			if( e.Button == MouseButtons.Left && draggingToolbar )
			{
				displacement = new Point( e.X - draggingPoint.X, e.Y - draggingPoint.Y );
				panelToolBar.Location = new Point( panelToolBar.Location.X + displacement.X, panelToolBar.Location.Y + displacement.Y );
				
				// Prevent move beyond the main screen.
				if( panelToolBar.Left < Bounds.Left )
				{
					panelToolBar.Left = Bounds.Left;
				}
				// Rectangle.Contains excludes the right edge, so a panel whose Right reaches
				// Bounds.Right is pulled back: a 392-wide panel ending at 1925 on a 1920-wide form
				// gets Left 1528.
				if( !Bounds.Contains( panelToolBar.Right, Bounds.Y ) )
				{
					panelToolBar.Left = Bounds.Right - panelToolBar.Width;
				}
				if( panelToolBar.Top < Bounds.Top )
				{
					panelToolBar.Top = Bounds.Top;
				}
				// The bottom edge is clamped the same way, against Bounds.Bottom.
				if( !Bounds.Contains( Bounds.X, panelToolBar.Bottom ) )
				{
					panelToolBar.Top = Bounds.Bottom - panelToolBar.Height;
				}
				Refresh();
			}

			// Shows the move cursor whenever the pointer is over the handle, whether or not a drag
			// is under way.
			if( tbMoveToolbar.Rectangle.Contains( point ) )
			{
				System.Windows.Forms.Cursor.Current = Cursors.SizeAll;
			}
		}

		/// <summary>
		/// Ends any drag on release of any button and restores the cursor saved on the last left
		/// press.
		/// </summary>
		private void toolBar_MouseUp( object sender, System.Windows.Forms.MouseEventArgs e )
		{
			draggingToolbar = false;
			System.Windows.Forms.Cursor.Current = previousCursor;
		}

		/// <summary>
		/// These canvas handlers have empty bodies; the constructor subscribes them to the canvas
		/// events.
		/// </summary>
		private void canvas_GraphAdded( GraphBase graph ) 
		{
		}
 
		private void canvas_GraphChanged( ArrayList message )
		{
		}

		private void canvas_PasteEnabled( bool pasteEnabled )
		{
		}

		private void canvas_ShowContextMenu( int whichMenu, Point point )
		{
		}

		private void canvas_UndoEnabled( bool undoEnabled )
		{
		}

		/// <summary>
		/// Falls back to "en" when no language is set; the tooltips change only when
		/// setLocalCulture reports that a test string could be read.
		/// </summary>
		private void Localize()
		{
			resourceName = "StudyLocalization";
			if( language == null )
			{
				language = DEFAULT_LANGUAGE;
			}
			if( setLocalCulture( language ) )
			{
				LocalizeUITexts();
			}
		}

		/// <summary>
		/// Sets the calling thread's UI culture and loads resources named resourceName from the
		/// working directory. If the test key is found, String.CompareTo(null) returns a positive
		/// value, giving true. If the lookup fails, getLocalizedText returns null, calling
		/// CompareTo on it throws, and the catch gives false, as it does for an unknown culture
		/// name.
		/// </summary>
		public bool setLocalCulture( string culture )
		{
			bool returnValue;
			try
			{
				Thread.CurrentThread.CurrentUICulture = new CultureInfo( culture );
				resourceManager = ResourceManager.CreateFileBasedResourceManager( resourceName, Directory.GetCurrentDirectory(), null );				
				if ( getLocalizedText( "ToolTipSelection" ).CompareTo(null)== 0 )
				{
					returnValue = false;
				}
				else
				{
					returnValue = true;
				}
			}
			catch(Exception)
			{
				returnValue = false;
			}
			return returnValue;
		}

		/// <summary>
		/// Each tooltip takes its string from the current resource set; a missing key gives a null
		/// tooltip.
		/// </summary>
		public void LocalizeUITexts()
		{			
			tbSelect.ToolTipText = getLocalizedText( "ToolTipSelection" );
			tbLine.ToolTipText = getLocalizedText( "ToolTipLine" );
			tbArrow.ToolTipText = getLocalizedText( "ToolTipArrow" );
			tbRectangle.ToolTipText = getLocalizedText( "ToolTipRectangle" );
			tbEllipse.ToolTipText = getLocalizedText( "ToolTipEllipse" );
			tbFreeHand.ToolTipText = getLocalizedText( "ToolTipFreeHand" );
			tbText.ToolTipText = getLocalizedText( "ToolTipText" );
			tbPointer.ToolTipText = getLocalizedText( "ToolTipPointer" );
			tbColor.ToolTipText = getLocalizedText( "ToolTipDrawColor" );
			tbWidth.ToolTipText = getLocalizedText( "ToolTipDrawWidth" );
			tbClear.ToolTipText = getLocalizedText( "ToolTipClear" );
			tbMinimize.ToolTipText = getLocalizedText( "ToolTipMinimize" );
			tbClose.ToolTipText = getLocalizedText( "ToolTipClose" );
		}

		/// <summary>
		/// Returns null when the lookup throws, for example when no resource file matches, and also
		/// when the key is missing.
		/// </summary>
		private string getLocalizedText( string refname )
		{
			string localizedText = null;
			try
			{
				localizedText = resourceManager.GetString( refname );
			}
			catch(Exception)
			{
				localizedText = null;
			}
			return localizedText;
		} 

		/// <summary>
		/// Captures the desktop window returned by GetDesktopWindow.
		/// </summary>
		private System.Drawing.Image CaptureScreen()
		{
			return CaptureWindow( GetDesktopWindow() );
		}

		/// <summary>
		/// Copies a window's pixels into a managed Bitmap: a window rect of (0,0)-(1920,1080) gives
		/// a 1920x1080 bitmap. A memory DC compatible with the window's DC holds a compatible
		/// bitmap, BitBlt copies into it, and the GDI objects are released in reverse order.
		/// </summary>
		private System.Drawing.Image CaptureWindow( IntPtr handle )	
		{
			IntPtr hdcSrc = GetWindowDC( handle );

			RECT windowRect = new RECT();
			GetWindowRect( handle, ref windowRect );
        
			int width = windowRect.right - windowRect.left;
			int height = windowRect.bottom - windowRect.top;

			IntPtr hdcDest = CreateCompatibleDC( hdcSrc );
			IntPtr hBitmap = CreateCompatibleBitmap( hdcSrc, width, height );

			IntPtr hOld = SelectObject( hdcDest, hBitmap ); 
			// SRCCOPY copies source pixels unchanged, starting from the window's top-left corner.
			BitBlt( hdcDest, 0, 0, width, height, hdcSrc, 0, 0, SRCCOPY );
			// Puts back the DC's previous object so the bitmap is no longer selected when the DC
			// is deleted.
			SelectObject( hdcDest, hOld ); 
			DeleteDC( hdcDest ); 

			ReleaseDC( handle, hdcSrc );

			Bitmap returnImage = Bitmap.FromHbitmap( hBitmap );
			// The GDI bitmap is deleted after Bitmap.FromHbitmap has built the managed image from
			// it, which the caller then owns.
			DeleteObject( hBitmap );

			return returnImage; 
		} 
	}
}
