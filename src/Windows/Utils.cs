/*
 * Static WPF window helpers: dispatching work, converting between device pixels and WPF units,
 * placing a window beside the taskbar, searching the visual tree, saving and restoring window
 * placement as XML through user32, and moving one native window next to another. Taskbar
 * positioning and placement restore log their exceptions instead of throwing them.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Interop;
using System.Security.Cryptography;
using System.IO;
using Welsarex.ThemeSupport;
using Welsarex.Language;
using System.Windows.Controls.Primitives;
using System.Xml.Serialization;
using System.Runtime.InteropServices;
using Interfaces;
using Welsarex.Log;

namespace Welsarex.Lync.CI.Manager.Windows
{
	public static class Utils
	{
		public static void Queue(System.Windows.Threading.DispatcherObject owner, Action action)
		{
			Welsarex.Lync.CI.Manager.Utils.Queue(owner, action);
		}

		public static double PixelsToWpfUnits(Window window, double pixels)
		{
			// Maps a device-pixel length to device-independent units with the window's DPI
			// transform; at a scale of 1.5, 150 pixels gives 100. PresentationSource is null until
			// the window is connected to a presentation source.
			return PresentationSource.FromVisual(window).CompositionTarget.TransformFromDevice.Transform(new Point(pixels, pixels)).Y;
		}

		public static void PositionNextToTaskbar(Window window, Win.API.TaskBar taskBar, bool useActualSize)
		{
			try
			{
				PresentationSource source = PresentationSource.FromVisual(window);
				Matrix matrixToDevice = source.CompositionTarget.TransformToDevice;
				Matrix matrixFromDevice = source.CompositionTarget.TransformFromDevice;

				// The size is converted to device pixels so it can be combined with the taskbar's
				// pixel coordinates; ActualWidth/Height give the laid-out size, Width/Height the
				// requested one.
				Point windowSize = useActualSize ? matrixToDevice.Transform(new Point(window.ActualWidth, window.ActualHeight)) : matrixToDevice.Transform(new Point(window.Width, window.Height));
				double x = 0, y = 0;

				// Each case places the window beside the taskbar. For example, a bottom taskbar
				// 1920 wide at Y 1040 with a 300x200 window gives x 1620 and y 840. Any other
				// position leaves the window at 0,0.
				switch (taskBar.Position)
				{
					case Win.API.ABE.Bottom:
						x = taskBar.Size.Width - windowSize.X;
						y = taskBar.Location.Y - windowSize.Y;
						break;
					case Win.API.ABE.Right:
						x = taskBar.Location.X - windowSize.X;
						y = taskBar.Size.Height - windowSize.Y;
						break;
					case Win.API.ABE.Top:
						x = taskBar.Size.Width - windowSize.X;
						y = taskBar.Size.Height;
						break;
					case Win.API.ABE.Left:
						x = taskBar.Size.Width;
						y = taskBar.Size.Height - windowSize.Y;
						break;
				}
				// The computed pixel corner is converted back to WPF units before Left and Top are
				// set.
				Point location = matrixFromDevice.Transform(new Point(x, y));
				window.Left = location.X;
				window.Top = location.Y;
			}
			catch (Exception ex)
			{
				ex.Log("PositionNextToTaskbar");
			}
		}

		/// <summary>
		/// Lazy depth-first search: each matching child is yielded before its descendants, and the
		/// children of non-matching elements are searched too.
		/// </summary>
		public static IEnumerable<T> FindVisualChildren<T>(this DependencyObject depObj) where T : DependencyObject
		{
			if (depObj != null)
			{
				for (int i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
				{
					DependencyObject child = VisualTreeHelper.GetChild(depObj, i);
					if (child != null && child is T)
					{
						yield return (T)child;
					}

					foreach (T childOfChild in FindVisualChildren<T>(child))
					{
						yield return childOfChild;
					}
				}
			}
		}


		public static class WindowPlacement
		{
			#region Code

			private static XmlSerializer serializer = new XmlSerializer(typeof(WindowsAPI.WINDOWPLACEMENT));

			public static void SetPlacement(Window window, string placementXml)
			{
				SetPlacement(new WindowInteropHelper(window).Handle, placementXml);
			}

			public static void SetPlacement(IntPtr windowHandle, string placementXml)
			{
				// A null or empty string leaves the window unchanged; malformed XML is caught and
				// logged below.
				if (string.IsNullOrEmpty(placementXml))
				{
					return;
				}

				try
				{
					WindowsAPI.WINDOWPLACEMENT placement;
					using (StringReader reader = new StringReader(placementXml))
					{
						placement = (WindowsAPI.WINDOWPLACEMENT)serializer.Deserialize(reader);
					}
					placement.AdjustWidth(100);
					placement.AdjustHeight(100);
					// length is set to the marshalled struct size because SetWindowPlacement
					// requires it, and flags are zeroed.
					placement.length = Marshal.SizeOf(typeof(WindowsAPI.WINDOWPLACEMENT));
					placement.flags = 0;
					// A saved maximized or minimized state is restored as normal, so that
					// restoring never opens the window hidden or full-screen.
					if (placement.showCmd == SW_SHOWMAXIMIZED || placement.showCmd == SW_SHOWMINIMIZED)
					{
						placement.showCmd = SW_SHOWNORMAL;
					}
					SetWindowPlacement(windowHandle, ref placement);
				}
				catch (Exception ex)
				{

					ex.Log("SetPlacement");
				}
			}

			public static string GetPlacement(Window window)
			{
				return GetPlacement(new WindowInteropHelper(window).Handle);
			}

			public static WindowsAPI.WINDOWPLACEMENT GetWindowPlacement(Window window)
			{
				WindowsAPI.WINDOWPLACEMENT placement = new WindowsAPI.WINDOWPLACEMENT();
				// Returns the raw struct, unlike GetPlacement, which serializes it.
				GetWindowPlacement(new WindowInteropHelper(window).Handle, out placement);
				return placement;
			}

			public static string GetPlacement(IntPtr windowHandle)
			{
				WindowsAPI.WINDOWPLACEMENT placement = new WindowsAPI.WINDOWPLACEMENT();
				GetWindowPlacement(windowHandle, out placement);

				// Produces the XML that SetPlacement reads back.
				using (StringWriter writer = new StringWriter())
				{
					serializer.Serialize(writer, placement);
					return writer.ToString();
				}
			}

			#endregion Code

			#region implementation
			[DllImport("user32.dll")]
			private static extern bool SetWindowPlacement(IntPtr hWnd,
			[In] ref WindowsAPI.WINDOWPLACEMENT lpwndpl);

			[DllImport("user32.dll")]
			private static extern bool GetWindowPlacement(IntPtr hWnd, out WindowsAPI.WINDOWPLACEMENT lpwndpl);

			private const int SW_SHOWNORMAL = 1;
			private const int SW_SHOWMINIMIZED = 2;
			private const int SW_SHOWMAXIMIZED = 3;
			#endregion implementation
		}

		private static void PlaceNextToTheirWindow(IntPtr ourWindow, IntPtr theirWindow)
		{
			Win.API.RECT theirRect;
			Win.API.GetWindowRect(theirWindow, out theirRect);
			Win.API.RECT ourRect;
			Win.API.GetWindowRect(ourWindow, out ourRect);
			// Moves our window so its right edge meets the left edge of their window at the same
			// top. For example, their left at 800 and our width of 300 put ours at 500. Our window
			// keeps its size, is not activated, is moved asynchronously, and goes directly below
			// theirs in Z order.
			Win.API.SetWindowPos(ourWindow, theirWindow, theirRect.Left - (ourRect.Right - ourRect.Left), theirRect.Top, 0, 0, Win.API.SetWindowPosFlags.AsynchronousWindowPosition | Win.API.SetWindowPosFlags.DoNotActivate | Win.API.SetWindowPosFlags.DoNotChangeOwnerZOrder | Win.API.SetWindowPosFlags.IgnoreResize);
		}
	}
}
