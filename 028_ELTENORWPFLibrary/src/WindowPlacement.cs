using ELTENOR.WPFLibrary.Util;
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Interop;
using System.Xml;
using System.Xml.Serialization;

namespace ELTENOR.WPFLibrary
{
    /// <summary>
    /// Saves a window's size, position and state as an XML string (for a settings value) and
    /// restores it, through the Win32 window placement, which keeps the restore bounds of a
    /// maximised window and moves a window back onto a screen that is still there.
    /// </summary>
    public static class WindowPlacementExtensions
    {
        private const int SW_SHOWNORMAL = 1;
        private const int SW_SHOWMINIMIZED = 2;

        private static readonly XmlSerializer _Serializer = new XmlSerializer(typeof(WINDOWPLACEMENT));

        [DllImport("user32.dll")]
        private static extern bool SetWindowPlacement(IntPtr hWnd, [In] ref WINDOWPLACEMENT lpwndpl);

        [DllImport("user32.dll")]
        private static extern bool GetWindowPlacement(IntPtr hWnd, ref WINDOWPLACEMENT lpwndpl);

        /// <summary>
        /// A blank or unreadable placement leaves the window where it is. A window saved
        /// minimised comes back in its normal state. Call once the window has a handle
        /// (OnSourceInitialized).
        /// </summary>
        public static void SetPlacement(this Window window, string placementXml)
        {
            if (string.IsNullOrWhiteSpace(placementXml))
                return;

            WINDOWPLACEMENT placement;
            try
            {
                using (var reader = new StringReader(placementXml))
                {
                    placement = (WINDOWPLACEMENT)_Serializer.Deserialize(reader);
                }
            }
            catch (InvalidOperationException)
            {
                return;
            }

            placement.length = Marshal.SizeOf(typeof(WINDOWPLACEMENT));
            placement.flags = 0;
            placement.showCmd = (placement.showCmd == SW_SHOWMINIMIZED) ? SW_SHOWNORMAL : placement.showCmd;
            SetWindowPlacement(new WindowInteropHelper(window).Handle, ref placement);
        }

        public static string GetPlacement(this Window window)
        {
            var placement = new WINDOWPLACEMENT { length = Marshal.SizeOf(typeof(WINDOWPLACEMENT)) };
            GetWindowPlacement(new WindowInteropHelper(window).Handle, ref placement);

            using (var stream = new MemoryStream())
            {
                using (var writer = new XmlTextWriter(stream, Encoding.UTF8))
                {
                    _Serializer.Serialize(writer, placement);
                }
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }
    }
}

namespace ELTENOR.WPFLibrary.Util
{
    /// <summary>
    /// The Win32 WINDOWPLACEMENT structure, serialisable as XML.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential)]
    public struct WINDOWPLACEMENT
    {
        public int length;
        public int flags;
        public int showCmd;
        public POINT minPosition;
        public POINT maxPosition;
        public RECT normalPosition;
    }

    [Serializable]
    [StructLayout(LayoutKind.Sequential)]
    public struct POINT
    {
        public int X;
        public int Y;
    }

    [Serializable]
    [StructLayout(LayoutKind.Sequential)]
    public struct RECT
    {
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;
    }
}
