/*
 * Runs a trigger window at the right edge of the work area that owns the call panel. A press and
 * release without movement toggles the panel, while a vertical drag past a small threshold moves
 * the trigger within the work area. Toggling uses the panel's visibility, its activity and its
 * last deactivation time to choose between showing it, hiding it or bringing it forward.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Animation;
using System.Windows.Resources;

namespace CyteDex.Desktop
{
    public partial class MainWindow : Window
    {
        private CallPanelWindow? _callPanel;
        private bool _isDragging = false;
        private Point _dragStartPos;
        private DateTime _panelDeactivatedAt = DateTime.MinValue;

        public MainWindow()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The panel is created once and reused; Closing is cancelled and turned into Hide so
            // the instance survives.
            _callPanel = new CallPanelWindow();

            // Focus kaybetme takibi (300ms pencere)
            _callPanel.Deactivated += (s, args) => {
                // Pressing the trigger can take focus from the panel before the click is handled,
                // so TogglePanel uses this timestamp to treat a panel deactivated in the last 300
                // ms as still active and hide it.
                _panelDeactivatedAt = DateTime.Now;
            };

            _callPanel.Closing += (s, args) => { args.Cancel = true; _callPanel.Hide(); };

            var workArea = SystemParameters.WorkArea;
            this.Left = workArea.Right - this.Width;
            this.Top = workArea.Top + (workArea.Height - this.Height) / 2;
            this.IsEnabled = true;

            App.DataService.InitializeAsync();
        }

        private void TriggerBorder_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            _isDragging = false;
            _dragStartPos = e.GetPosition(this);
            ((UIElement)sender).CaptureMouse();
        }

        private void TriggerBorder_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
            {
                var currentPos = e.GetPosition(this);
                // The window moves with the pointer, so positions relative to it make each offset
                // the movement since the last step. More than 3 units marks a drag rather than a
                // click.
                double offset = currentPos.Y - _dragStartPos.Y;

                if (!_isDragging && Math.Abs(offset) > 3)
                    _isDragging = true;

                if (_isDragging)
                {
                    var workArea = SystemParameters.WorkArea;
                    double newTop = this.Top + offset;
                    newTop = Math.Max(workArea.Top, newTop);
                    // Clamped to the work area: with Top 0, Bottom 1040 and Height 200, a Top of
                    // 900 becomes 840.
                    newTop = Math.Min(workArea.Bottom - this.Height, newTop);

                    this.Top = newTop;
                }
            }
        }

        private void TriggerBorder_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Capture is kept during a drag so the window keeps following a pointer that slips
            // past its edge.
            if (!_isDragging)
            {
                ((UIElement)sender).ReleaseMouseCapture();
            }
        }

        private void TriggerBorder_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            ((UIElement)sender).ReleaseMouseCapture();
            if (!_isDragging)
            {
                TogglePanel();
            }
            _isDragging = false;
        }

        private void TogglePanel()
        {
            if (_callPanel == null) return;

            if (!_callPanel.IsVisible)
            {
                // Pencere kapalı → aç
                _callPanel.Show();
                _callPanel.Activate();
            }
            else if (_callPanel.IsActive || (_panelDeactivatedAt.AddMilliseconds(300) > DateTime.Now))
            {
                // Pencere açık ve aktifse VEYA focus yeni kaybedildiyse → kapat
                _callPanel.Hide();
            }
            else
            {
                // Pencere açık ama arka planda kalmış (başka pencere focusta) → öne al
                _callPanel.Activate();
                // When brought forward from the background, the panel also redraws and refreshes,
                // as when first shown.
                _callPanel.RefreshOnShow();
            }
        }

        /// <summary>
        /// Unlike TogglePanel, this never hides the panel; it only shows or raises it.
        /// </summary>
        public void ShowOrActivatePanel()
        {
            if (this.WindowState == WindowState.Minimized)
                this.WindowState = WindowState.Normal;

            if (_callPanel == null) return;

            if (!_callPanel.IsVisible)
            {
                _callPanel.Show();
                ForceToFront(_callPanel);
            }
            else if (!_callPanel.IsActive)
            {
                ForceToFront(_callPanel);
                _callPanel.RefreshOnShow(); // ← Öne gelince yenile
            }
        }

        private static void ForceToFront(Window w)
        {
            if (w.WindowState == WindowState.Minimized)
                w.WindowState = WindowState.Normal;
            w.Activate();
            var wasTopmost = w.Topmost;
            // Setting Topmost to true and back raises the window above others without leaving it
            // topmost.
            w.Topmost = true;
            w.Topmost = wasTopmost;
            w.Focus();
        }
    }
}
