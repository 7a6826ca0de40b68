// Stand-in for the host program's CMCCommon library: only the interface that MarkerTool calls.
// The host implements it and hands it to Marker.
namespace CMCCommon
{
	public interface IMarkerOwner
	{
		void OnMarkerClosed();
	}
}
