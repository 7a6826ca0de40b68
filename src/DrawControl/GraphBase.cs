using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace DrawControl
{
	/// <summary>
	/// A graph drawn on the canvas with the pen colour and width that were current when it was
	/// drawn. Line, arrow, rectangle, ellipse and free hand graphs are made of the points the mouse
	/// went through.
	/// </summary>
	public class GraphBase
	{
		protected Canvas.UtilType type;
		protected Color color;
		protected int width;
		protected ArrayList points = new ArrayList();

		public GraphBase( Canvas.UtilType type, Color color, int width, Point point )
		{
			this.type = type;
			this.color = color;
			this.width = width;
			points.Add( point );
			points.Add( point );
		}

		public Rectangle Bounds
		{
			get
			{
				GraphicsPath path = GetPath();
				Rectangle bounds = Rectangle.Round( path.GetBounds() );
				path.Dispose();
				return bounds;
			}
		}

		/// <summary>
		/// Free hand keeps every point; the other graphs keep the first and the last one.
		/// </summary>
		public void Extend( Point point )
		{
			if( type != Canvas.UtilType.FreeHand )
			{
				points.RemoveAt( points.Count - 1 );
			}
			points.Add( point );
		}

		public void Move( int dx, int dy )
		{
			for( int i = 0; i < points.Count; i++ )
			{
				Point point = (Point)points[ i ];
				point.Offset( dx, dy );
				points[ i ] = point;
			}
		}

		public bool Contains( Point point )
		{
			GraphicsPath path = GetPath();
			Pen pen = new Pen( color, width + 6 );
			bool contains = path.IsOutlineVisible( point, pen ) || path.IsVisible( point );
			pen.Dispose();
			path.Dispose();
			return contains;
		}

		public virtual void Draw( Graphics graphics )
		{
			GraphicsPath path = GetPath();
			Pen pen = new Pen( color, width );
			graphics.DrawPath( pen, path );
			pen.Dispose();
			path.Dispose();
		}

		protected virtual GraphicsPath GetPath()
		{
			GraphicsPath path = new GraphicsPath();
			Point start = (Point)points[ 0 ];
			Point end = (Point)points[ points.Count - 1 ];
			Rectangle rect = Rectangle.FromLTRB( Math.Min( start.X, end.X ), Math.Min( start.Y, end.Y ), Math.Max( start.X, end.X ), Math.Max( start.Y, end.Y ) );
			switch( type )
			{
				case Canvas.UtilType.Rectangle:
					path.AddRectangle( rect );
					break;
				case Canvas.UtilType.Ellipse:
					path.AddEllipse( rect );
					break;
				case Canvas.UtilType.FreeHand:
					path.AddLines( (Point[])points.ToArray( typeof( Point ) ) );
					break;
				default:
					path.AddLine( start, end );
					if( type == Canvas.UtilType.Arrow )
					{
						// The head's two sides leave the end point about 30 degrees off the line.
						double angle = Math.Atan2( end.Y - start.Y, end.X - start.X );
						int size = 8 + 2 * width;
						Point[] head = new Point[] { end, end, end };
						head[ 0 ].Offset( (int)( size * Math.Cos( angle + 2.6 ) ), (int)( size * Math.Sin( angle + 2.6 ) ) );
						head[ 2 ].Offset( (int)( size * Math.Cos( angle - 2.6 ) ), (int)( size * Math.Sin( angle - 2.6 ) ) );
						path.StartFigure();
						path.AddLines( head );
					}
					break;
			}
			return path;
		}
	}

	/// <summary>
	/// A text written with the text tool, its top left corner at the point clicked.
	/// </summary>
	public class TextGraph : GraphBase
	{
		private string text;
		private Font font;

		public TextGraph( string text, Font font, Color color, Point point ) : base( Canvas.UtilType.Text, color, 1, point )
		{
			this.text = text;
			this.font = font;
		}

		public override void Draw( Graphics graphics )
		{
			Brush brush = new SolidBrush( color );
			graphics.DrawString( text, font, brush, (Point)points[ 0 ] );
			brush.Dispose();
		}

		protected override GraphicsPath GetPath()
		{
			GraphicsPath path = new GraphicsPath();
			path.AddRectangle( new Rectangle( (Point)points[ 0 ], System.Windows.Forms.TextRenderer.MeasureText( text, font ) ) );
			return path;
		}
	}

	/// <summary>
	/// A pointer image stamped with the pointer tool, its top left corner at the point clicked.
	/// </summary>
	public class PointerGraph : GraphBase
	{
		private Image image;

		public PointerGraph( Image image, Point point ) : base( Canvas.UtilType.Pointer, Color.Empty, 1, point )
		{
			this.image = image;
		}

		public override void Draw( Graphics graphics )
		{
			graphics.DrawImage( image, new Rectangle( (Point)points[ 0 ], image.Size ) );
		}

		protected override GraphicsPath GetPath()
		{
			GraphicsPath path = new GraphicsPath();
			path.AddRectangle( new Rectangle( (Point)points[ 0 ], image.Size ) );
			return path;
		}
	}
}
