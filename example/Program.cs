using System;
using System.Threading;
using CMCCommon;
using MarkerTool;

namespace MarkerToolExample
{
	/// <summary>
	/// Does the host program's part: starts the marker, sets the language given as the first
	/// argument, stops the marker when Enter is pressed and ends once the marker has closed.
	/// </summary>
	class Program : IMarkerOwner
	{
		private ManualResetEvent closed = new ManualResetEvent( false );

		public void OnMarkerClosed()
		{
			Console.WriteLine( "Marker closed" );
			closed.Set();
		}

		static void Main( string[] args )
		{
			Program host = new Program();
			Marker marker = new Marker( host );
			marker.Start();
			if( args.Length > 0 )
			{
				Console.WriteLine( marker.SetProperty( MarkerToolCanvas.Property.Language, args[ 0 ] ) );
				Console.WriteLine( marker.GetProperty( MarkerToolCanvas.Property.Language, null ) );
			}
			Thread enter = new Thread( delegate() { Console.ReadLine(); marker.Stop(); } );
			enter.IsBackground = true;
			enter.Start();
			host.closed.WaitOne();
		}
	}
}
