// Stand-in for the AForge.NET webcam library (AForge.Video and AForge.Video.DirectShow).
// It is not a camera driver: it lists one camera, and Start() hands NewFrame one blank frame,
// so that CaptureProcess has a frame to show and to save.
using System.Collections.Generic;
using System.Drawing;

namespace AForge.Video
{
    public class NewFrameEventArgs
    {
        public Bitmap Frame { get; private set; }

        public NewFrameEventArgs(Bitmap frame)
        {
            this.Frame = frame;
        }
    }

    public delegate void NewFrameEventHandler(object sender, NewFrameEventArgs eventArgs);
}

namespace AForge.Video.DirectShow
{
    public enum FilterCategory
    {
        VideoInputDevice
    }

    public class FilterInfo
    {
        public string MonikerString { get; private set; }

        public FilterInfo(string monikerString)
        {
            this.MonikerString = monikerString;
        }
    }

    public class FilterInfoCollection
    {
        private List<FilterInfo> filters = new List<FilterInfo>();

        public FilterInfoCollection(FilterCategory category)
        {
            filters.Add(new FilterInfo(category.ToString() + "\\0"));
        }

        public int Count
        {
            get { return filters.Count; }
        }

        public FilterInfo this[int index]
        {
            get { return filters[index]; }
        }
    }

    public class VideoCaptureDevice
    {
        public event NewFrameEventHandler NewFrame;

        public VideoCaptureDevice(string deviceMoniker)
        {
        }

        public void Start()
        {
            // Fires on the caller's thread before Start returns; AForge raises NewFrame later from
            // its capture thread.
            if (NewFrame != null)
                NewFrame(this, new NewFrameEventArgs(new Bitmap(640, 480)));
        }

        // No capture thread runs here: Start() hands its one frame at once, so there is nothing to stop or wait for.
        public void SignalToStop()
        {
        }

        public void WaitForStop()
        {
        }
    }
}
