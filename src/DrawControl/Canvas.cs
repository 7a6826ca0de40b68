using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace DrawControl
{
	public delegate void GraphAddedHandler( GraphBase graph );
	public delegate void GraphChangedHandler( ArrayList graphs );
	public delegate void PasteEnabledHandler( bool pasteEnabled );
	public delegate void ContextMenuColorAndWidthHandler( int whichMenu, Point point );
	public delegate void UndoEnabledHandler( bool undoEnabled );

	/// <summary>
	/// A control where the active util tool draws graphs with the left mouse button, over a
	/// background image. Every setter with a refresh flag repaints the canvas at once when it is
	/// true.
	/// </summary>
	public class Canvas : Control
	{
		public enum UtilType
		{
			Select,
			Line,
			Arrow,
			Rectangle,
			Ellipse,
			FreeHand,
			Text,
			Pointer
		}

		public enum OwnerType
		{
			Tool
		}

		public event GraphAddedHandler GraphAdded;
		public event GraphChangedHandler GraphChanged;
		public event PasteEnabledHandler PasteEnabled;
		public event ContextMenuColorAndWidthHandler ShowContextMenu;
		public event UndoEnabledHandler UndoEnabled;

		private ArrayList graphList = new ArrayList();
		private UtilType activeUtil;
		private OwnerType type;
		private Image pointerImage;
		private Color penColor;
		private int penWidth;
		private FontFamily fontFamily;
		private int fontSize;
		private FontStyle fontStyle;
		// The graph being drawn while the button is down, and the one the select tool picked.
		private GraphBase drawingGraph;
		private GraphBase selectedGraph;
		private Point downPoint;
		private Point lastPoint;
		private TextBox textBox;

		public Canvas()
		{
			SetStyle( ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint, true );
		}

		public void Initialize()
		{
			SetActiveUtil( UtilType.FreeHand );
		}

		public OwnerType Type
		{
			get
			{
				return type;
			}
			set
			{
				type = value;
			}
		}

		/// <summary>
		/// The area of the owner that the canvas covers.
		/// </summary>
		public Rectangle OwnerBounds
		{
			get
			{
				return Bounds;
			}
			set
			{
				Bounds = value;
			}
		}

		public UtilType ActiveUtil
		{
			get
			{
				return activeUtil;
			}
		}

		public void SetActiveUtil( UtilType util )
		{
			CommitText();
			activeUtil = util;
			selectedGraph = null;
			Invalidate();
		}

		public void SetPointerImage( Image image, bool refresh )
		{
			pointerImage = image;
			RefreshIf( refresh );
		}

		public void SetPenColor( Color color, bool refresh )
		{
			penColor = color;
			RefreshIf( refresh );
		}

		public void SetPenWidth( int width, bool refresh )
		{
			penWidth = width;
			RefreshIf( refresh );
		}

		public void SetFontFamily( FontFamily family, bool refresh )
		{
			fontFamily = family;
			RefreshIf( refresh );
		}

		public void SetFontSize( int size, bool refresh )
		{
			fontSize = size;
			RefreshIf( refresh );
		}

		public void SetFontStyle( FontStyle style, bool refresh )
		{
			fontStyle = style;
			RefreshIf( refresh );
		}

		/// <summary>
		/// The image is painted under the graphs, at its own size from the top left corner, or
		/// stretched over the whole canvas.
		/// </summary>
		public void SetBackgroundImage( Image image, bool stretch, bool refresh )
		{
			SetStyle( ControlStyles.OptimizedDoubleBuffer, true );
			BackgroundImageLayout = stretch ? ImageLayout.Stretch : ImageLayout.None;
			BackgroundImage = image;
			RefreshIf( refresh );
		}

		public void ClearGraphList()
		{
			graphList.Clear();
			selectedGraph = null;
		}

		private void RefreshIf( bool refresh )
		{
			if( refresh )
			{
				Refresh();
			}
		}

		private void AddGraph( GraphBase graph )
		{
			graphList.Add( graph );
			if( GraphAdded != null )
			{
				GraphAdded( graph );
			}
		}

		/// <summary>
		/// Until it has a background the canvas paints nothing, not even a double buffer, so the
		/// screen under it stays as it is for the capture that the owner takes on activation.
		/// </summary>
		protected override void OnPaintBackground( PaintEventArgs e )
		{
			if( BackgroundImage != null )
			{
				base.OnPaintBackground( e );
			}
		}

		protected override void OnPaint( PaintEventArgs e )
		{
			foreach( GraphBase graph in graphList )
			{
				graph.Draw( e.Graphics );
			}
			if( drawingGraph != null )
			{
				drawingGraph.Draw( e.Graphics );
			}
			if( selectedGraph != null )
			{
				// The selected graph is marked with a dashed frame around it.
				Rectangle mark = selectedGraph.Bounds;
				mark.Inflate( 4, 4 );
				Pen pen = new Pen( Color.Gray );
				pen.DashStyle = DashStyle.Dash;
				e.Graphics.DrawRectangle( pen, mark );
				pen.Dispose();
			}
			base.OnPaint( e );
		}

		protected override void OnMouseDown( MouseEventArgs e )
		{
			base.OnMouseDown( e );
			if( e.Button != MouseButtons.Left )
			{
				return;
			}
			downPoint = lastPoint = new Point( e.X, e.Y );
			CommitText();
			switch( activeUtil )
			{
				case UtilType.Select:
					// The graph drawn last lies on top, so it is tried first.
					selectedGraph = null;
					for( int i = graphList.Count - 1; i >= 0 && selectedGraph == null; i-- )
					{
						if( ( (GraphBase)graphList[ i ] ).Contains( downPoint ) )
						{
							selectedGraph = (GraphBase)graphList[ i ];
						}
					}
					break;
				case UtilType.Text:
					textBox = new TextBox();
					textBox.Location = downPoint;
					textBox.Font = new Font( fontFamily, fontSize, fontStyle );
					textBox.ForeColor = penColor;
					textBox.KeyDown += new KeyEventHandler( textBox_KeyDown );
					textBox.Leave += new EventHandler( textBox_Leave );
					Controls.Add( textBox );
					textBox.Focus();
					break;
				case UtilType.Pointer:
					AddGraph( new PointerGraph( pointerImage, downPoint ) );
					break;
				default:
					drawingGraph = new GraphBase( activeUtil, penColor, penWidth, downPoint );
					break;
			}
			Invalidate();
		}

		protected override void OnMouseMove( MouseEventArgs e )
		{
			base.OnMouseMove( e );
			Point point = new Point( e.X, e.Y );
			if( drawingGraph != null )
			{
				drawingGraph.Extend( point );
				Invalidate();
			}
			else if( e.Button == MouseButtons.Left && activeUtil == UtilType.Select && selectedGraph != null )
			{
				selectedGraph.Move( point.X - lastPoint.X, point.Y - lastPoint.Y );
				lastPoint = point;
				Invalidate();
			}
		}

		protected override void OnMouseUp( MouseEventArgs e )
		{
			base.OnMouseUp( e );
			if( drawingGraph != null )
			{
				drawingGraph.Extend( new Point( e.X, e.Y ) );
				AddGraph( drawingGraph );
				drawingGraph = null;
				Invalidate();
			}
			else if( activeUtil == UtilType.Select && selectedGraph != null && lastPoint != downPoint )
			{
				if( GraphChanged != null )
				{
					GraphChanged( new ArrayList( new GraphBase[] { selectedGraph } ) );
				}
			}
		}

		/// <summary>
		/// Turns the text of an open text box into a graph, in the font and colour it was opened
		/// with, and closes the box. Empty text adds nothing.
		/// </summary>
		private void CommitText()
		{
			if( textBox == null )
			{
				return;
			}
			TextBox box = textBox;
			textBox = null;
			if( box.Text.Length > 0 )
			{
				AddGraph( new TextGraph( box.Text, box.Font, box.ForeColor, box.Location ) );
			}
			Controls.Remove( box );
			box.Dispose();
			Invalidate();
		}

		private void textBox_KeyDown( object sender, KeyEventArgs e )
		{
			if( e.KeyCode == Keys.Enter )
			{
				CommitText();
			}
		}

		private void textBox_Leave( object sender, EventArgs e )
		{
			CommitText();
		}
	}
}
