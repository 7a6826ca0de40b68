/*
 * Holds at most one MarkerToolCanvas, created by Start and torn down by Stop, and forwards
 * property reads and writes to it. Without a live canvas, SetProperty returns -1 and GetProperty
 * returns null.
 */
using System.Media;
using DrawControl;
using System.Windows.Forms;
using CMCCommon;

namespace MarkerTool
{
    public class Marker
    {
        IMarkerOwner owner;
        MarkerToolCanvas canvas;

        public Marker(IMarkerOwner aOwner)
        {
            owner = aOwner;
        }

        public void Start()
        {
            if (canvas != null)
            {
                // Stopping first means a repeated Start replaces the running canvas rather than
                // abandoning it.
                Stop();
            }
            canvas = new MarkerToolCanvas(owner);
            canvas.Start();
        }

        public void Stop()
        {
            if (canvas == null)
            {
                return;
            }

            canvas.Stop();
            // Nulling the field makes a second Stop a no-op.
            canvas = null;
        }

        public long SetProperty(MarkerToolCanvas.Property property, object propertyValue)
        {
            if (canvas == null)
            {
                return -1;
            }
            return canvas.SetProperty(property, propertyValue);

        }

        public object GetProperty(MarkerToolCanvas.Property property, object propertyValue)
        {
            if (canvas == null)
            {
                return null;
            }
            return canvas.GetProperty(property, propertyValue);
        }
    }
}
