/*
 * Attached properties IsDragSource and IsDropTarget wire WPF mouse and drag events of any element
 * into shared static state, so that pressing and moving on one call control and dropping on
 * another starts a call transfer. A left-button press records a DragInfo, and a move past the
 * system drag threshold asks DefaultDragHandler to fill in its data and effects. It then opens a
 * half-transparent topmost window showing a picture of the dragged control and runs the blocking
 * DoDragDrop. While that runs, QueryContinueDrag keeps the window under the cursor, and when it
 * returns the window is closed and the state reset. All state is static and shared by every
 * element the properties are set on.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.ComponentModel;
using Welsarex.Satelite;
using System.Windows.Shapes;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using System.Diagnostics.Eventing.Reader;
using Welsarex.Log;
using Interfaces;
using Welsarex.Lync.CI.Manager.UserControls;

namespace Welsarex.Lync.CI.Manager.DragDrop
{
    public static class DragDropHandler
    {
        public delegate void RemoveHandler(string contactID);
        public static event RemoveHandler OnRemoveOpenCall;
        /// <summary>
        /// Created by CreateDragDropWindow for each started drag and closed and set back to null in
        /// the finally block of DragSource_PreviewMouseMove.
        /// </summary>
        private static Window _dragdropWindow = null;
        /// <summary>
        /// Painted with a VisualBrush of _dragAdorner; UpdateWindowLocation keeps its size in step
        /// with that element on every drag tick.
        /// </summary>
        private static Rectangle _dragRectangle = null;

        #region Private enum
        /// <summary>
        /// The drag-over and drag-leave handlers set _dragType to Normal; UpdateWindowLocation
        /// treats Conference differently from the other values.
        /// </summary>
        private enum DragType
        {
            Normal,
            Forward,
            Conference
        }
        #endregion

        # region Dependency Properties

        /// <summary>
        /// Setting the attached value runs IsDragSourceChanged, which adds or removes the mouse and
        /// drag-source handlers on that element.
        /// </summary>
        public static readonly DependencyProperty IsDragSourceProperty =
        DependencyProperty.RegisterAttached("IsDragSource",
        typeof(Boolean), typeof(DragDropHandler), new UIPropertyMetadata(false, IsDragSourceChanged));

        public static Boolean GetIsDragSource(UIElement target)
        {
            return (Boolean)target.GetValue(IsDragSourceProperty);
        }

        public static void SetIsDragSource(UIElement target, Boolean value)
        {
            target.SetValue(IsDragSourceProperty, value);
        }

        /// <summary>
        /// Setting the attached value runs IsDropTargetChanged, which also switches AllowDrop on
        /// the element.
        /// </summary>
        public static readonly DependencyProperty IsDropTargetProperty =
        DependencyProperty.RegisterAttached("IsDropTarget",
        typeof(Boolean), typeof(DragDropHandler), new UIPropertyMetadata(false, IsDropTargetChanged));

        public static Boolean GetIsDropTarget(UIElement target)
        {
            return (Boolean)target.GetValue(IsDropTargetProperty);
        }

        public static void SetIsDropTarget(UIElement target, Boolean value)
        {
            target.SetValue(IsDropTargetProperty, value);
        }

        # endregion

        # region Private Properties
        /// <summary>
        /// Set on left-button press and cleared on release or when a drag ends; while it is null,
        /// mouse moves never start a drag.
        /// </summary>
        private static DragInfo m_DragInfo { get; set; }
        /// <summary>
        /// Makes mouse moves raised while DoDragDrop is running return early, so no second drag is
        /// started inside the first.
        /// </summary>
        private static Boolean m_DragInProgress { get; set; }
        private static Boolean _outsideWindow { get; set; }
        private static DragType _dragType { get; set; }
        /// <summary>
        /// Name under which the drag payload is stored in the DataObject; GetDataFormat registers
        /// the name if it is not yet known.
        /// </summary>
        public static readonly DataFormat DataFormat = DataFormats.GetDataFormat("BaseContactViewClass");
        /// <summary>
        /// Element whose picture is shown in the drag window, taken from the control where the drag
        /// began.
        /// </summary>
        private static FrameworkElement _dragAdorner { get; set; }
        # endregion

        #region Public Properties
        private static IDragSource m_DefaultDragHandler;
        /// <summary>
        /// Created on first read; assigning null makes the next read create a new
        /// DefaultDragHandler.
        /// </summary>
        public static IDragSource DefaultDragHandler
        {
            get
            {
                if (m_DefaultDragHandler == null)
                {
                    m_DefaultDragHandler = new DefaultDragHandler();
                }
                return m_DefaultDragHandler;
            }
            set { m_DefaultDragHandler = value; }
        }

        private static IDropTarget m_DefaultDropHandler;
        /// <summary>
        /// Created on first read, like DefaultDragHandler; assigning null makes the next read
        /// create a new DefaultDropHandler.
        /// </summary>
        public static IDropTarget DefaultDropHandler
        {
            get
            {
                if (m_DefaultDropHandler == null)
                {
                    m_DefaultDropHandler = new DefaultDropHandler();
                }
                return m_DefaultDropHandler;
            }
            set { m_DefaultDropHandler = value; }
        }
        #endregion

        # region DragSource Methods

        /// <summary>
        /// A property-changed callback runs only when the value actually changes, so setting true
        /// twice does not subscribe the handlers twice.
        /// </summary>
        private static void IsDragSourceChanged(DependencyObject d, 
            DependencyPropertyChangedEventArgs e)
        {
            UIElement fe = (UIElement)d;

            if ((Boolean)e.NewValue)
            {
                fe.PreviewMouseLeftButtonDown += DragSource_PreviewMouseLeftButtonDown;
                fe.PreviewMouseLeftButtonUp += DragSource_PreviewMouseLeftButtonUp;
                fe.PreviewMouseMove += DragSource_PreviewMouseMove;
                // QueryContinueDrag and GiveFeedback are raised on the drag source during
                // DoDragDrop, which is why they are attached here and not on the drop target.
                fe.QueryContinueDrag += DropTarget_QueryContinueDrag;
                fe.GiveFeedback += DropTarget_GiveFeedback;
            }
            else
            {
                fe.PreviewMouseLeftButtonDown -= DragSource_PreviewMouseLeftButtonDown;
                fe.PreviewMouseLeftButtonUp -= DragSource_PreviewMouseLeftButtonUp;
                fe.PreviewMouseMove -= DragSource_PreviewMouseMove;
                fe.QueryContinueDrag -= DropTarget_QueryContinueDrag;
                fe.GiveFeedback -= DropTarget_GiveFeedback;
            }
        }

        private static void DragSource_PreviewMouseLeftButtonDown(Object sender, 
            MouseButtonEventArgs e)
        {
            // The press position is taken relative to the window (GetPosition(null)), the same
            // reference the move handler uses for comparison.
            m_DragInfo = new DragInfo(sender, e);
        }

        private static void DragSource_PreviewMouseLeftButtonUp(Object sender,
            MouseButtonEventArgs e)
        {
            // Clearing on release means a later move with the button up cannot start a drag.
            if (m_DragInfo != null)
            {
                m_DragInfo = null;
            }
        }

        private static void DragSource_PreviewMouseMove(Object sender, MouseEventArgs e)
        {
            try
            {
                if (m_DragInfo == null || m_DragInProgress)
                    return;

                Point dragStart = m_DragInfo.DragStartPosition;
                Point currentPosition = e.GetPosition(null);

                // The drag starts only once the pointer leaves the system threshold box. With a
                // minimum of 4, a press at (100,100) followed by a move to (103,105) starts a drag
                // because Y moved 5, while a move to (103,104) does not.
                if ((Math.Abs(currentPosition.X - dragStart.X) > SystemParameters.MinimumHorizontalDragDistance) ||
                    (Math.Abs(currentPosition.Y - dragStart.Y) > SystemParameters.MinimumVerticalDragDistance))
                {
                    try
                    {
                        // StartDrag is expected to set Data and Effects. If it leaves Effects at
                        // None or Data null, no drag runs, yet the finally block still clears
                        // m_DragInfo, so the user must press again.
                        DefaultDragHandler.StartDrag(m_DragInfo);
                        if (m_DragInfo.Effects != DragDropEffects.None && m_DragInfo.Data != null)
                        {
                            DataObject data = new DataObject(DragDropHandler.DataFormat.Name, m_DragInfo.Data);
                            // Set before DoDragDrop so that the mouse moves it pumps hit the early
                            // return above.
                            m_DragInProgress = true;
                            CreateDragDropWindow(sender);
                            // DoDragDrop blocks until the drop or cancel and pumps messages, so
                            // QueryContinueDrag, GiveFeedback and the drop handlers all run inside
                            // this call while m_DragInfo is still set.
                            System.Windows.DragDrop.DoDragDrop(m_DragInfo.VisualSource, data, m_DragInfo.Effects);
                        }
                    }
                    catch (Exception ex)
                    {
                        ex.Log("DragSource_PreviewMouseMove");
                    }
                    finally
                    {
                        // Runs whether the drag finished, was refused by StartDrag or threw, so
                        // the floating window never outlives the drag.
                        if (_dragdropWindow != null)
                        {
                            _dragdropWindow.Close();
                            _dragdropWindow = null;
                        }
                        m_DragInProgress = false;
                        m_DragInfo = null;
                    }
                }
            }
            catch { }
        }
        # endregion

        # region DropTarget Methods

        private static void IsDropTargetChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            UIElement fe = (UIElement)d;

            if ((Boolean)e.NewValue)
            {
                // Without AllowDrop the element receives no drag events at all.
                fe.AllowDrop = true;
                fe.PreviewDragEnter += DropTarget_PreviewDragEnter;
                fe.PreviewDragLeave += DropTarget_PreviewDragLeave;
                fe.PreviewDragOver += DropTarget_PreviewDragOver;
                fe.PreviewDrop += DropTarget_PreviewDrop;
            }
            else
            {
                fe.AllowDrop = false;
                fe.PreviewDragEnter -= DropTarget_PreviewDragEnter;
                fe.PreviewDragLeave -= DropTarget_PreviewDragLeave;
                fe.PreviewDragOver -= DropTarget_PreviewDragOver;
                fe.PreviewDrop -= DropTarget_PreviewDrop;
            }
        }

        /// <summary>
        /// Enter is treated exactly like a drag-over.
        /// </summary>
        private static void DropTarget_PreviewDragEnter(Object sender, DragEventArgs e)
        {
            DropTarget_PreviewDragOver(sender, e);
        }

        private static void DropTarget_PreviewDragLeave(Object sender, DragEventArgs e)
        {
            DropInfo dropInfo = new DropInfo(sender, e, m_DragInfo);
            _dragType = DragType.Normal;
        }

        /// <summary>
        /// Resets _dragType to Normal and, unless the offered effects are exactly Move, reports
        /// None for this element.
        /// </summary>
        private static void DropTarget_PreviewDragOver(Object sender, DragEventArgs e)
        {
            try
            {
                _dragType = DragType.Normal;
                if (e.Effects != DragDropEffects.Move)
                {
                    e.Effects = DragDropEffects.None;
                    if (m_DragInfo != null)
                    {
                        DropInfo dropInfo = new DropInfo(sender, e, m_DragInfo);
                        object view = dropInfo.ContactView;
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// The drop counts only if the target (sender) and the control the drag began in are both
        /// ucCallControl whose DataContext is a CallObject; in any other case the handler returns
        /// and leaves the event unhandled.
        /// </summary>
        private static void DropTarget_PreviewDrop(Object sender, DragEventArgs e)
        {
            try
            {
                DropInfo dropInfo = new DropInfo(sender, e, m_DragInfo);
                ucCallControl target = sender as ucCallControl;
                if (target == null)
                {
                    return;
                }

                CallObject selfCall = target.DataContext as CallObject;
                if (selfCall == null)
                {
                    return;
                }

                // m_DragInfo is still available here because the drop runs inside DoDragDrop,
                // before the finally block clears it.
                ucCallControl source = m_DragInfo.ContactView as ucCallControl;
                if (source == null)
                {
                    return;
                }

                CallObject call = source.DataContext as CallObject;
                if (call == null)
                {
                    return;
                }


                // The transfer runs only when both calls' satellites agree on IsCTI, both true or
                // both false; when they differ the drop is still marked handled but nothing
                // happens.
                if (selfCall.Satelite.IsCTI == call.Satelite.IsCTI)
                {
                    // Arguments are the drop target's satellite, then the target call's ID, then
                    // the dragged call's ID.
                    Proxy.BeginCallTransfer(selfCall.Satelite, selfCall.ID, call.ID);
                }

                e.Handled = true; // We've handled the drop, don't do anything
            }
            catch (Exception ex)
            {
                ex.Log("DropTarget_PreviewDrop");
            }
        }

        private static void DropTarget_GiveFeedback(Object sender, GiveFeedbackEventArgs e)
        {
            // Turns off the system drag cursors and sets no other cursor, leaving the floating
            // window as the drag picture.
            e.UseDefaultCursors = false;
            e.Handled = true;
        }

        private static void DropTarget_QueryContinueDrag(object sender, QueryContinueDragEventArgs e)
        {
            // QueryContinueDrag fires repeatedly while the drag runs and serves as the tick for
            // moving the window; e.Action is left unchanged, so release and Esc behave as usual.
            UpdateWindowLocation(e); // set window location
        }
        # endregion

        /// <summary>
        /// The window is half opaque, borderless, topmost, left out of the taskbar and not
        /// hit-testable.
        /// </summary>
        private static void CreateDragDropWindow(object sender)
        {
            try
            {
                _dragdropWindow = new Window();
                _dragdropWindow.Opacity = 0.5;
                _dragdropWindow.WindowStyle = WindowStyle.None;
                _dragdropWindow.AllowsTransparency = true;
                _dragdropWindow.AllowDrop = false;
                _dragdropWindow.Background = null;
                _dragdropWindow.IsHitTestVisible = false;
                _dragdropWindow.SizeToContent = SizeToContent.WidthAndHeight;
                _dragdropWindow.Topmost = true;
                _dragdropWindow.ShowInTaskbar = false;
                // Once the HWND exists, WS_EX_LAYERED and WS_EX_TRANSPARENT are added so mouse
                // input passes through the window to the controls under the cursor, which must
                // receive the drag events.
                _dragdropWindow.SourceInitialized += (s, args) =>
                {
                    IntPtr handle = ((HwndSource)PresentationSource.FromVisual(_dragdropWindow)).Handle;
                    int extendedStyle = WindowsAPI.GetWindowLong(handle, WindowsAPI.GWL_EXSTYLE);
                    WindowsAPI.SetWindowLong(handle, WindowsAPI.GWL_EXSTYLE, (IntPtr)(extendedStyle | WindowsAPI.WS_EX_LAYERED | WindowsAPI.WS_EX_TRANSPARENT));
                };

                // If the sender is not a UserControl, the method returns before Show and the drag
                // runs with no picture; the finally block in the move handler still closes the
                // window.
                _dragAdorner = sender as UserControl;
                if (_dragAdorner == null)
                {
                    return;
                }
                _dragRectangle = new Rectangle();
                _dragRectangle.Width = _dragAdorner.ActualWidth;
                _dragRectangle.Height = _dragAdorner.ActualHeight;
                // A VisualBrush mirrors the live control rather than taking a fixed snapshot.
                _dragRectangle.Fill = new VisualBrush(_dragAdorner);
                _dragdropWindow.Content = _dragRectangle;
                _dragdropWindow.Show();
            }
            catch { }
        }

        private static void UpdateWindowLocation(QueryContinueDragEventArgs e)
        {
            WindowsAPI.POINT w32Mouse = new WindowsAPI.POINT();

            try
            {
                // Update the position of the visual feedback item and repositions it
                // under the cursor
                if (!WindowsAPI.GetCursorPos(ref w32Mouse))
                {
                    return;
                }

                switch (_dragType)
                {
                    case DragType.Conference:
                        _dragAdorner = e.Source as FrameworkElement;
                        break;
                    default:
                        break;
                }

                // GetCursorPos returns device pixels, and TransformFromDevice converts them to WPF
                // units; at 150% scaling a cursor at (300,150) becomes (200,100).
                System.Windows.Interop.HwndSource source = (System.Windows.Interop.HwndSource)System.Windows.PresentationSource.FromVisual(_dragdropWindow);
                Matrix matrix = source.CompositionTarget.TransformFromDevice;
                Point mousePosition = matrix.Transform(new Point(w32Mouse.X, w32Mouse.Y));

                // The window's top-left corner is placed at the cursor, so the picture sits below
                // and to the right of the pointer.
                _dragdropWindow.Left = mousePosition.X;
                _dragdropWindow.Top = mousePosition.Y;
                if (_dragRectangle != null)
                {
                    _dragRectangle.Width = _dragAdorner.ActualWidth;
                    _dragRectangle.Height = _dragAdorner.ActualHeight;
                    _dragRectangle.Fill = new VisualBrush(_dragAdorner);
                }
            }
            catch { }
        }
    }
}
