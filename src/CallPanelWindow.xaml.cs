/*
 * Drives the call panel: it shows one of three screens (loading, error, or the code list) from the
 * shared App.DataService state, and lets the user start or end a call for a listed code. Showing
 * the window draws the cached state at once and starts a refresh; the service's DataUpdated event
 * then redraws on the UI thread. A click on a code goes through the in-window confirm overlay,
 * then the service call, then a toast, and _isWorking allows one action at a time. Window height
 * follows the screen shown, and the window is re-centred whenever that height changes.
 */
using System;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using MahApps.Metro.IconPacks;
using CyteDex.Desktop.Models;
using CyteDex.Desktop.Services;
using CyteDex.Desktop.Utils;

namespace CyteDex.Desktop
{
    public partial class CallPanelWindow : Window
    {
        private CallDataService _data => App.DataService;

        /// <summary>
        /// Pending answer of the confirm overlay; replaced by each ShowCustomConfirm call and
        /// completed by the Yes/No handlers.
        /// </summary>
        private TaskCompletionSource<bool>? _dialogTcs;
        private int _currentToastId = 0;
        /// <summary>
        /// Set from the first click until the action finishes, including while the confirm overlay
        /// is open, so further clicks are ignored.
        /// </summary>
        private bool _isWorking = false;

        private const double WindowWidth = 1100;
        private const double FixedStateHeight = 360;

        public CallPanelWindow()
        {
            InitializeComponent();
            UpdateVersionLabel();
            // Manual sizing is needed so the explicit Width and Height below hold instead of the
            // window sizing to its content.
            this.SizeToContent = SizeToContent.Manual;
            this.Width = WindowWidth;
            this.Height = FixedStateHeight;

            _data.DataUpdated += OnDataUpdated;
            this.IsVisibleChanged += CallPanelWindow_IsVisibleChanged;
        }

        private void CallPanelWindow_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
                RefreshOnShow();
        }

        public void RefreshOnShow()
        {
            // Draws whatever the service already holds first, so the window is not blank while the
            // refresh runs; the refresh task is not awaited, and its result arrives through
            // DataUpdated.
            RenderCurrentState();
            _data.RefreshAsync();
        }

        /// <summary>
        /// Dispatcher.Invoke runs the render synchronously on the window's thread, so the event may
        /// be raised from any thread.
        /// </summary>
        private void OnDataUpdated() => this.Dispatcher.Invoke(RenderCurrentState);

        private void RenderCurrentState()
        {
            // Error takes priority over data: when State is Error the error screen shows even if
            // codes are still held. With no error and no data, the loading screen is the fallback.
            if (_data.State == DataState.Error)
            {
                ShowErrorState(_data.ErrorTitle, _data.ErrorMessage);
                return;
            }

            if (_data.HasData)
            {
                TxtLocation.Text = _data.Location?.Name;
                CodesItemsControl.ItemsSource = _data.Codes;
                // Refresh rebuilds the item views, so property changes on the same CodeModel
                // objects, such as IsActive or IsLoading, are redrawn.
                CodesItemsControl.Items.Refresh();
                ShowSuccessState();
                return;
            }

            ShowLoadingState();
        }

        private async void BtnRetry_Click(object sender, RoutedEventArgs e)
        {
            ShowLoadingState();
            await _data.RefreshAsync();
        }

        // ==========================================
        // UI STATE'LERI
        // ==========================================

        private void ShowLoadingState()
        {
            LoadingScreen.Visibility = Visibility.Visible;
            MainContentPanel.Visibility = Visibility.Collapsed;
            ErrorScreen.Visibility = Visibility.Collapsed;
            ApplyWindowSize(FixedStateHeight);
        }

        private void ShowErrorState(string title, string message)
        {
            LoadingScreen.Visibility = Visibility.Collapsed;
            MainContentPanel.Visibility = Visibility.Collapsed;
            ErrorScreen.Visibility = Visibility.Visible;
            TxtErrorTitle.Text = title;
            TxtErrorMessage.Text = message;
            ApplyWindowSize(FixedStateHeight);
        }

        private void ShowSuccessState()
        {
            LoadingScreen.Visibility = Visibility.Collapsed;
            ErrorScreen.Visibility = Visibility.Collapsed;
            MainContentPanel.Visibility = Visibility.Visible;

            ApplyWindowSize(CalculateSuccessHeight());
        }

        // FirstChanceException fix: sadece pencere boyutu değişince çalışır.
        private void ApplyWindowSize(double height)
        {
            this.SizeToContent = SizeToContent.Manual;
            this.Width = WindowWidth;

            // Heights within half a unit count as unchanged, so repeated renders of the same
            // screen neither resize nor re-centre the window.
            if (Math.Abs(this.Height - height) < 0.5)
                return;

            this.Height = height;
            CenterOnScreen();
        }

        private void CenterOnScreen()
        {
            var workArea = SystemParameters.WorkArea;
            // Centres within the work area, which excludes the taskbar; for example, a 1920-wide
            // work area gives Left = (1920 - 1100) / 2 = 410.
            this.Left = workArea.Left + (workArea.Width - this.Width) / 2;
            this.Top = workArea.Top + (workArea.Height - this.Height) / 2;
        }

        private double CalculateSuccessHeight()
        {
            int codeCount = _data.Codes.Count;
            if (codeCount == 0)
                return FixedStateHeight;

            // Codes sit two to a row, so the row count rounds up: 3 codes give 2 rows and 260 + 2
            // * 100 = 460. An empty list keeps the 360 used by the other screens.
            int rows = (int)Math.Ceiling(codeCount / 2.0);
            return 260 + (rows * 100);
        }

        // ==========================================
        // EYLEM FONKSIYONLARI
        // ==========================================

        private async void Action_Click(object sender, RoutedEventArgs e)
        {
            // Checked before the confirm await, so a second click cannot open another dialog and
            // replace _dialogTcs.
            if (_isWorking) return;

            if (sender is Button btn && btn.DataContext is CodeModel selectedCode)
            {
                _isWorking = true;
                // The action is the opposite of the code's current state: an inactive code is
                // started and an active one is ended.
                bool starting = !selectedCode.IsActive;

                // Onay kutusu: Detaylı bilgi yazıyoruz
                bool confirmed = await ShowCustomConfirm(
                    title: starting ? "Çağrı Başlatma" : "Çağrı Sonlandırma",
                    message: starting
                        ? $"{TxtLocation.Text} konumundan,\n{selectedCode.Name} çağrısı başlatılacaktır.\nEmin misiniz?"
                        : $"Bu bilgisayardan başlatılan {selectedCode.Name} çağrısı sonlandırılacaktır.\nEmin misiniz?",
                    isDanger: !starting
                );

                if (!confirmed)
                {
                    _isWorking = false;
                    return;
                }

                btn.IsEnabled = false;
                // IsLoading is set and the list refreshed before the awaited call, so the item
                // shows its busy state while the request runs.
                selectedCode.IsLoading = true;
                CodesItemsControl.Items.Refresh();

                try
                {
                    bool success = starting
                        ? await _data.StartCallAsync(selectedCode.Id)
                        : await _data.EndCallAsync(selectedCode.Id);

                    if (success)
                    {
                        // The local flag flips right away on success, so the item reflects the new
                        // state before any DataUpdated redraw.
                        selectedCode.IsActive = starting;
                        ShowToast($"{selectedCode.Name} başarıyla {(starting ? "başlatıldı" : "sonlandırıldı")}.", isError: false);
                    }
                    else
                    {
                        ShowToast($"{selectedCode.Name} {(starting ? "başlatılamadı" : "sonlandırılamadı")}. Lütfen tekrar deneyin.", isError: true);
                    }
                }
                finally
                {
                    // Runs even if the service call throws, so the button, the busy flag and the
                    // guard are not left stuck.
                    selectedCode.IsLoading = false;
                    btn.IsEnabled = true;
                    CodesItemsControl.Items.Refresh();
                    _isWorking = false;
                }
            }
        }

        // ==========================================
        // ŞIK ONAY DİALOĞU (Custom Modal)
        // ==========================================
        private Task<bool> ShowCustomConfirm(string title, string message, bool isDanger)
        {
            TxtDialogTitle.Text = title;
            TxtDialogMessage.Text = message;

            DialogIcon.Kind = PackIconMaterialKind.AlertCircleOutline;
            DialogIcon.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString(isDanger ? "#EF4444" : "#EF4444"));
            BtnDialogConfirm.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString(isDanger ? "#EF4444" : "#111827"));
            BtnDialogConfirm.Content = isDanger ? "EVET, SONLANDIR" : "EVET, BAŞLAT";

            OverlayDialog.Visibility = Visibility.Visible;
            // A fresh source per call, so an answer given to an earlier dialog cannot complete
            // this one.
            _dialogTcs = new TaskCompletionSource<bool>();
            return _dialogTcs.Task;
        }

        /// <summary>
        /// TrySetResult rather than SetResult, so a second click on an already answered dialog does
        /// nothing instead of throwing.
        /// </summary>
        private void BtnDialogYes_Click(object sender, RoutedEventArgs e) { OverlayDialog.Visibility = Visibility.Collapsed; _dialogTcs?.TrySetResult(true); }
        private void BtnDialogNo_Click(object sender, RoutedEventArgs e) { OverlayDialog.Visibility = Visibility.Collapsed; _dialogTcs?.TrySetResult(false); }

        // ==========================================
        // ŞIK BİLDİRİM (Custom Toast)
        // ==========================================
        private async void ShowToast(string message, bool isError)
        {
            // Each toast takes a new id. For example, toast 1 at 0 s and toast 2 at 3 s: at 4 s
            // toast 1's check fails and the message stays, and at 7 s toast 2 fades out.
            _currentToastId++;
            int thisToastId = _currentToastId;

            ToastNotification.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString(isError ? "#EF4444" : "#10B981"));
            ToastIcon.Kind = isError ? PackIconMaterialKind.AlertCircle : PackIconMaterialKind.CheckCircle;
            TxtToastMessage.Text = message;

            ToastNotification.Visibility = Visibility.Visible;
            DoubleAnimation fadeIn = new DoubleAnimation(0, 1, TimeSpan.FromMilliseconds(200));
            ToastNotification.BeginAnimation(UIElement.OpacityProperty, fadeIn);

            await Task.Delay(4000);

            if (thisToastId == _currentToastId)
            {
                DoubleAnimation fadeOut = new DoubleAnimation(1, 0, TimeSpan.FromMilliseconds(300));
                // The toast is collapsed only after the fade finishes, so it does not vanish
                // mid-animation.
                fadeOut.Completed += (s, ev) => { ToastNotification.Visibility = Visibility.Collapsed; };
                ToastNotification.BeginAnimation(UIElement.OpacityProperty, fadeOut);
            }
        }

        private void Header_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove is only valid while the left button is held, so it is called only then.
            if (e.ButtonState == MouseButtonState.Pressed) this.DragMove();
        }

        /// <summary>
        /// Hides instead of closing, so the same window and its data subscription are reused on the
        /// next show.
        /// </summary>
        private void BtnClose_Click(object sender, RoutedEventArgs e) => this.Hide();

        private void UpdateVersionLabel()
        {
            var v = Assembly.GetExecutingAssembly().GetName().Version;
            string version = $"{v?.Major}.{v?.Minor}.{v?.Build}";
            TxtComputerName.Text = $"{Environment.MachineName}  ·  v{version}";
        }
    }
}
