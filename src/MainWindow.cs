/*
 * Drives a desktop image slideshow window: folders picked by the user are persisted, the selected
 * folder is scanned recursively for image files, and the chosen image is previewed, played in
 * sequence, at random or in write-time order, and optionally shown full screen. Changes to the
 * folder list flow through SaveFolderSources into either packaged LocalSettings or a JSON file,
 * and LoadFolderSources reads them back at startup. Playback walks a snapshot list
 * (_playbackEntries) on a repeating UI-thread timer, while ShowPlaybackEntry keeps the preview,
 * the full-screen image and the file list selection in step. A second, one-shot timer hides the
 * full-screen controls two seconds after the last pointer movement.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.Json;
using Microsoft.UI;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Animation;
using Microsoft.UI.Xaml.Media.Imaging;
using Windows.Storage.Pickers;
using WinRT.Interop;


namespace Ambient
{
    public sealed partial class MainWindow : Window
    {
        /// <summary>
        /// The value GetCurrentPackageFullName returns when the process has no package identity;
        /// IsPackaged compares against it.
        /// </summary>
        private const int AppModelErrorNoPackage = 15700;
        private readonly ObservableCollection<FolderSource> _folderSources = new();
        private readonly ObservableCollection<ImageEntry> _imageFiles = new();
        private readonly DispatcherQueueTimer _slideshowTimer;
        private readonly DispatcherQueueTimer _fullscreenUiTimer;
        private readonly AppWindow _appWindow;
        private readonly Random _random = new();
        /// <summary>
        /// Snapshot of the folder's existing images, taken when playback starts or the play mode
        /// changes; the timer indexes into it, not into _imageFiles.
        /// </summary>
        private List<ImageEntry> _playbackEntries = new();
        private int _playbackIndex;
        private bool _isPlaying;
        /// <summary>
        /// Cached combo box indexes, used when the combo boxes inside the settings flyout are null
        /// and written back to them when the flyout opens.
        /// </summary>
        private int _playMode;
        private int _transitionMode;
        /// <summary>
        /// Image last shown by preview or playback; the full-screen button needs it, and
        /// StartPlayback compares it to the start entry to avoid reloading the same picture.
        /// </summary>
        private ImageEntry? _currentEntry;
        /// <summary>
        /// Set only while ShowPlaybackEntry moves the file list selection, so the selection handler
        /// does not load the image a second time without the fade.
        /// </summary>
        private bool _suppressSelectionPreview;

        public MainWindow()
        {
            InitializeComponent();
            SourceListView.ItemsSource = _folderSources;
            FileListView.ItemsSource = _imageFiles;
            // Must be obtained before TrySetWindowIcon, which calls SetIcon on it.
            _appWindow = GetAppWindow();

            TrySetWindowIcon("Assets\\1.ico");

            // Both timers come from the current thread's dispatcher queue, so their ticks run on
            // the UI thread and may touch controls directly.
            _slideshowTimer = DispatcherQueue.GetForCurrentThread().CreateTimer();
            _slideshowTimer.IsRepeating = true;
            _slideshowTimer.Tick += SlideshowTimer_Tick;

            _fullscreenUiTimer = DispatcherQueue.GetForCurrentThread().CreateTimer();
            _fullscreenUiTimer.IsRepeating = false;
            _fullscreenUiTimer.Interval = TimeSpan.FromSeconds(2);
            _fullscreenUiTimer.Tick += FullscreenUiTimer_Tick;

            // Runs last, so restored sources fill the collection already bound to SourceListView.
            LoadFolderSources();
        }

        private void TrySetWindowIcon(string iconPath)
        {
            try
            {
                // A relative path such as "Assets\1.ico" is resolved against the application base
                // directory, not the working directory; a missing file is skipped silently.
                var path = Path.IsPathRooted(iconPath)
                    ? iconPath
                    : Path.Combine(AppContext.BaseDirectory, iconPath);

                if (File.Exists(path))
                {
                    _appWindow.SetIcon(path);
                }
            }
            catch
            {
                // 窗口图标是增强体验，设置失败时不影响主功能。
            }
        }

        private AppWindow GetAppWindow()
        {
            // Goes from HWND to WindowId to AppWindow, the object that offers SetIcon and
            // presenter switching.
            var windowId = Win32Interop.GetWindowIdFromWindow(WindowNative.GetWindowHandle(this));
            return AppWindow.GetFromWindowId(windowId);
        }

        private void LeftSplitter_DragDelta(object sender, DragDeltaEventArgs e)
        {
            // Star-sized columns are first fixed to their current pixel width, so the drag delta
            // is added to real pixels. Example: left 250 and middle 500 with a +30 drag become 280
            // and 470; if that pushes either column below its MinWidth, the whole step is ignored
            // rather than clamped.
            EnsureColumnsInPixels(LeftColumn, MiddleColumn);
            var left = LeftColumn.ActualWidth + e.HorizontalChange;
            var middle = MiddleColumn.ActualWidth - e.HorizontalChange;

            if (left < LeftColumn.MinWidth || middle < MiddleColumn.MinWidth)
            {
                return;
            }

            LeftColumn.Width = new GridLength(left);
            MiddleColumn.Width = new GridLength(middle);
        }

        private void RightSplitter_DragDelta(object sender, DragDeltaEventArgs e)
        {
            // Same scheme as the left splitter, trading width between the middle and right columns
            // so that their sum stays constant.
            EnsureColumnsInPixels(MiddleColumn, RightColumn);
            var middle = MiddleColumn.ActualWidth + e.HorizontalChange;
            var right = RightColumn.ActualWidth - e.HorizontalChange;

            if (middle < MiddleColumn.MinWidth || right < RightColumn.MinWidth)
            {
                return;
            }

            MiddleColumn.Width = new GridLength(middle);
            RightColumn.Width = new GridLength(right);
        }

        private static void EnsureColumnsInPixels(params ColumnDefinition[] columns)
        {
            foreach (var column in columns)
            {
                // Only star widths are converted; pixel and Auto columns are left as they are.
                if (column.Width.GridUnitType == GridUnitType.Star)
                {
                    column.Width = new GridLength(column.ActualWidth);
                }
            }
        }

        /// <summary>
        /// Walks up the visual tree starting at obj itself, returning the first element of type T,
        /// or null once the root is passed.
        /// </summary>
        private static T? FindAncestor<T>(DependencyObject obj) where T : DependencyObject
        {
            DependencyObject? current = obj;
            while (current is not null)
            {
                if (current is T match)
                {
                    return match;
                }

                current = VisualTreeHelper.GetParent(current);
            }

            return null;
        }

        private async void AddFolderButton_Click(object sender, RoutedEventArgs e)
        {
            var picker = new FolderPicker();
            picker.FileTypeFilter.Add("*");
            // InitializeWithWindow ties the picker to this window's HWND, which desktop WinUI apps
            // need before a picker can be shown.
            var hwnd = WindowNative.GetWindowHandle(this);
            InitializeWithWindow.Initialize(picker, hwnd);

            var folder = await picker.PickSingleFolderAsync();
            if (folder is null)
            {
                return;
            }

            // Paths are compared case-insensitively, so picking an already listed folder again
            // changes nothing and saves nothing.
            if (_folderSources.All(item => !string.Equals(item.Path, folder.Path, StringComparison.OrdinalIgnoreCase)))
            {
                _folderSources.Add(new FolderSource(folder.Path));
                SaveFolderSources();
            }
        }

        private void SourceListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Any running slideshow is stopped, because its snapshot belongs to the previously
            // selected folder.
            StopPlayback();

            if (SourceListView.SelectedItem is not FolderSource source)
            {
                _imageFiles.Clear();
                return;
            }

            LoadImagesForFolder(source.Path);
        }

        private void SourceListView_RightTapped(object sender, RightTappedRoutedEventArgs e)
        {
            if (e.OriginalSource is not DependencyObject obj)
            {
                return;
            }

            // Selects the item under the pointer so that the context menu's remove and open
            // commands act on it; this selection change also stops playback and reloads the file
            // list.
            if (FindAncestor<ListViewItem>(obj) is ListViewItem { Content: FolderSource source })
            {
                SourceListView.SelectedItem = source;
            }
        }

        private void RemoveSourceMenu_Click(object sender, RoutedEventArgs e)
        {
            if (SourceListView.SelectedItem is not FolderSource source)
            {
                return;
            }

            // Removing the selected item from the bound collection can leave no selection; in that
            // case the file list is emptied directly.
            _folderSources.Remove(source);
            if (SourceListView.SelectedItem is null)
            {
                _imageFiles.Clear();
            }

            SaveFolderSources();
        }

        private async void OpenSourceMenu_Click(object sender, RoutedEventArgs e)
        {
            if (SourceListView.SelectedItem is not FolderSource source)
            {
                return;
            }

            await Windows.System.Launcher.LaunchFolderPathAsync(source.Path);
        }

        private void LoadFolderSources()
        {
            if (!TryGetPersistedSources(out var json))
            {
                return;
            }

            try
            {
                // A JSON null yields an empty list, and text that is not valid JSON lands in the
                // catch with the list still empty. Blank entries, directories that no longer exist
                // and case-insensitive duplicates are skipped, and they drop out of storage the
                // next time SaveFolderSources rewrites the whole list.
                var paths = JsonSerializer.Deserialize<List<string>>(json) ?? new List<string>();
                foreach (var path in paths)
                {
                    if (string.IsNullOrWhiteSpace(path) || !Directory.Exists(path))
                    {
                        continue;
                    }

                    if (_folderSources.All(item => !string.Equals(item.Path, path, StringComparison.OrdinalIgnoreCase)))
                    {
                        _folderSources.Add(new FolderSource(path));
                    }
                }
            }
            catch
            {
                // 目录来源配置读取失败时，直接使用空来源列表启动。
            }
        }

        private void SaveFolderSources()
        {
            // The full list of paths is serialized as a JSON string array, for example
            // ["C:\\Pics","D:\\Art"], replacing whatever was stored before.
            var json = JsonSerializer.Serialize(_folderSources.Select(item => item.Path).ToList());
            PersistSources(json);
        }

        private static bool TryGetPersistedSources(out string json)
        {
            json = string.Empty;

            // Packaged runs read the string under the "FolderSources" key of LocalSettings; a
            // missing key or a non-string value counts as nothing stored.
            if (IsPackaged())
            {
                if (Windows.Storage.ApplicationData.Current.LocalSettings.Values.TryGetValue("FolderSources", out var value))
                {
                    if (value is string text)
                    {
                        json = text;
                        return true;
                    }
                }

                return false;
            }

            // Unpackaged runs read the same JSON from a file; a missing or whitespace-only file
            // counts as nothing stored.
            var fallbackPath = GetUnpackagedSettingsPath();
            if (!File.Exists(fallbackPath))
            {
                return false;
            }

            json = File.ReadAllText(fallbackPath);
            return !string.IsNullOrWhiteSpace(json);
        }

        private static void PersistSources(string json)
        {
            // Uses the same key and file as TryGetPersistedSources, so a later read returns
            // exactly what was written here.
            if (IsPackaged())
            {
                Windows.Storage.ApplicationData.Current.LocalSettings.Values["FolderSources"] = json;
                return;
            }

            var fallbackPath = GetUnpackagedSettingsPath();
            File.WriteAllText(fallbackPath, json);
        }

        private static string GetUnpackagedSettingsPath()
        {
            var settingsDirectory = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                "Ambient");
            // CreateDirectory does nothing if the folder already exists, so repeated calls need no
            // existence check.
            Directory.CreateDirectory(settingsDirectory);
            return Path.Combine(settingsDirectory, "FolderSources.json");
        }

        private static bool IsPackaged()
        {
            int packageFullNameLength = 0;
            // With a zero length and a null buffer the call cannot copy a name: a packaged process
            // returns an insufficient-buffer code and an unpackaged one returns 15700, so any
            // result other than 15700 is treated as packaged.
            int result = GetCurrentPackageFullName(ref packageFullNameLength, null);
            return result != AppModelErrorNoPackage;
        }

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern int GetCurrentPackageFullName(ref int packageFullNameLength, StringBuilder? packageFullName);

        private void LoadImagesForFolder(string path)
        {
            _imageFiles.Clear();

            if (!Directory.Exists(path))
            {
                return;
            }

            // Extensions are compared case-insensitively, so "photo.JPG" matches ".jpg".
            var supported = new[] { ".jpg", ".jpeg", ".png", ".bmp", ".gif", ".tif", ".tiff", ".webp" };

            // Subfolders are searched too, and folders that deny access are skipped instead of
            // throwing.
            var options = new EnumerationOptions
            {
                RecurseSubdirectories = true,
                IgnoreInaccessible = true
            };

            // Each entry's RelativePath, for example "2021\beach.png" for a file in a subfolder,
            // is the key later used to match entries; FullPath is what gets loaded, and
            // DisplayName is the bare file name.
            var files = Directory
                .EnumerateFiles(path, "*", options)
                .Where(file => supported.Contains(Path.GetExtension(file), StringComparer.OrdinalIgnoreCase))
                .Select(file => new ImageEntry(
                    Path.GetRelativePath(path, file),
                    file,
                    Path.GetFileName(file)))
                .Where(entry => !string.IsNullOrWhiteSpace(entry.RelativePath));

            // The enumeration is lazy, so the directory walk happens here, with each match added
            // to the bound collection as it is found.
            foreach (var img in files)
            {
                _imageFiles.Add(img);
            }
        }

        private void FileListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Ignored while ShowPlaybackEntry itself is changing the selection.
            if (_suppressSelectionPreview)
            {
                return;
            }

            if (SourceListView.SelectedItem is not FolderSource)
            {
                ClearPreview();
                return;
            }

            if (FileListView.SelectedItem is not ImageEntry image)
            {
                ClearPreview();
                return;
            }

            // A file deleted since the scan clears the preview instead of being handed to
            // BitmapImage.
            if (!File.Exists(image.FullPath))
            {
                ClearPreview();
                return;
            }

            PreviewImage.Source = new BitmapImage(new Uri(image.FullPath));
            PreviewPlaceholder.Visibility = Visibility.Collapsed;
            // Choosing a file by hand does not move _playbackIndex, so a running slideshow's next
            // tick continues from its own position.
            _currentEntry = image;
            UpdateFullscreenImage(image.FullPath);
        }

        private void ClearPreview()
        {
            PreviewImage.Source = null;
            PreviewPlaceholder.Visibility = Visibility.Visible;
        }

        private void PlayButton_Click(object sender, RoutedEventArgs e)
        {
            // The window button and the full-screen button both toggle through the same start and
            // stop path.
            if (_isPlaying)
            {
                StopPlayback();
            }
            else
            {
                StartPlayback();
            }
        }

        private void FullscreenPlayPauseButton_Click(object sender, RoutedEventArgs e)
        {
            if (_isPlaying)
            {
                StopPlayback();
            }
            else
            {
                StartPlayback();
            }
        }

        private void StartPlayback()
        {
            if (SourceListView.SelectedItem is not FolderSource)
            {
                return;
            }

            if (_imageFiles.Count == 0)
            {
                return;
            }

            // A selection made while nothing has been shown becomes the current entry, so the
            // start check below can recognise it.
            if (_currentEntry is null && FileListView.SelectedItem is ImageEntry selected)
            {
                _currentEntry = selected;
            }

            _playbackEntries = BuildPlaybackEntries();
            if (_playbackEntries.Count == 0)
            {
                return;
            }

            // Starts at the selected file's position in the snapshot, or at 0 when nothing is
            // selected or the selected file was dropped.
            _playbackIndex = GetInitialPlaybackIndex();
            UpdatePlaybackInterval();
            _isPlaying = true;
            UpdatePlayButtonState();

            var startEntry = _playbackEntries[_playbackIndex];
            // The first picture is loaded only if it differs from the current entry (matched by
            // RelativePath, ignoring case) or the preview is empty; the timer's first tick then
            // advances after one full interval.
            if (_currentEntry is null ||
                !string.Equals(_currentEntry.RelativePath, startEntry.RelativePath, StringComparison.OrdinalIgnoreCase) ||
                PreviewImage.Source == null)
            {
                ShowPlaybackEntry(startEntry);
            }

            _slideshowTimer.Start();
        }

        private void StopPlayback()
        {
            // Returns early when idle, so callers such as the folder selection handler can call it
            // unconditionally.
            if (!_isPlaying)
            {
                return;
            }

            _slideshowTimer.Stop();
            _isPlaying = false;
            UpdatePlayButtonState();
        }

        private void SlideshowTimer_Tick(DispatcherQueueTimer sender, object args)
        {
            if (_playbackEntries.Count == 0)
            {
                StopPlayback();
                return;
            }

            // Mode 1 picks any index at random, which can repeat the current image; every other
            // mode steps forward and wraps, so index 2 of 3 entries goes to (2+1)%3 = 0.
            if (GetPlaybackMode() == 1)
            {
                _playbackIndex = _random.Next(_playbackEntries.Count);
            }
            else
            {
                _playbackIndex = (_playbackIndex + 1) % _playbackEntries.Count;
            }

            ShowPlaybackEntry(_playbackEntries[_playbackIndex]);
        }

        private void PlaybackInterval_ValueChanged(NumberBox sender, NumberBoxValueChangedEventArgs args)
        {
            if (_isPlaying)
            {
                UpdatePlaybackInterval();
            }
        }

        private void UpdatePlaybackInterval()
        {
            // Falls back to 5 seconds when the box is null or empty (NaN), and any value of zero
            // or below becomes 1 second. For example, -3 gives 1 s and 2.5 gives 2.5 s.
            var seconds = PlaybackIntervalSecondsNumberBox?.Value ?? 5;
            if (double.IsNaN(seconds))
            {
                seconds = 5;
            }

            if (seconds <= 0)
            {
                seconds = 1;
            }

            _slideshowTimer.Interval = TimeSpan.FromSeconds(seconds);
        }

        private void ShowPlaybackEntry(ImageEntry entry)
        {
            // An entry deleted after the snapshot was taken is skipped, leaving the previous image
            // on screen although the index has already advanced.
            if (!File.Exists(entry.FullPath))
            {
                return;
            }

            // Transition 0 fades in; any other index swaps the image instantly, with opacity
            // forced back to 1 because FadeInPreview starts from 0.
            if (GetTransitionMode() == 0)
            {
                FadeInPreview(entry.FullPath);
            }
            else
            {
                PreviewImage.Opacity = 1;
                SetPreviewSource(entry.FullPath);
            }

            _currentEntry = entry;
            UpdateFullscreenImage(entry.FullPath);
            // The flag brackets the selection change so the selection handler returns early
            // instead of loading the image again and replacing the fade.
            _suppressSelectionPreview = true;
            FileListView.SelectedItem = entry;
            _suppressSelectionPreview = false;
        }

        private List<ImageEntry> BuildPlaybackEntries()
        {
            // Only files that still exist when playback starts or the mode changes are included.
            var entries = _imageFiles.Where(entry => File.Exists(entry.FullPath)).ToList();

            if (GetPlaybackMode() == 2)
            {
                // Mode 2 orders by last write time, oldest first; OrderBy is stable, so files with
                // equal times keep their folder enumeration order.
                entries = entries.OrderBy(entry => File.GetLastWriteTime(entry.FullPath)).ToList();
            }

            return entries;
        }

        private int GetInitialPlaybackIndex()
        {
            if (FileListView.SelectedItem is not ImageEntry selected)
            {
                return 0;
            }

            // Matching is by RelativePath, ignoring case, because the snapshot may be sorted
            // differently from the file list.
            var index = _playbackEntries.FindIndex(entry =>
                string.Equals(entry.RelativePath, selected.RelativePath, StringComparison.OrdinalIgnoreCase));

            return index >= 0 ? index : 0;
        }

        private int GetPlaybackMode()
        {
            // The combo box can be null before the flyout content exists, so the cached index
            // stands in.
            return PlayModeComboBox?.SelectedIndex ?? _playMode;
        }

        private int GetTransitionMode()
        {
            return TransitionModeComboBox?.SelectedIndex ?? _transitionMode;
        }

        private void FadeInPreview(string path)
        {
            PreviewImage.Opacity = 0;
            SetPreviewSource(path);

            // A one-second ease-out fade from fully transparent to opaque; a new storyboard is
            // started on every call.
            var fadeIn = new DoubleAnimation
            {
                From = 0,
                To = 1,
                Duration = new Duration(TimeSpan.FromMilliseconds(1000)),
                EasingFunction = new QuadraticEase { EasingMode = EasingMode.EaseOut }
            };

            var storyboard = new Storyboard();
            storyboard.Children.Add(fadeIn);
            Storyboard.SetTarget(fadeIn, PreviewImage);
            Storyboard.SetTargetProperty(fadeIn, "Opacity");
            storyboard.Begin();
        }

        private void SetPreviewSource(string path)
        {
            PreviewImage.Source = new BitmapImage(new Uri(path));
            PreviewPlaceholder.Visibility = Visibility.Collapsed;
        }

        private void UpdateFullscreenImage(string path)
        {
            // Nothing is loaded while the overlay is hidden; FullScreenButton_Click loads the
            // current image when it opens the overlay.
            if (FullscreenOverlay.Visibility != Visibility.Visible)
            {
                return;
            }

            if (!File.Exists(path))
            {
                return;
            }

            FullscreenImage.Source = new BitmapImage(new Uri(path));
        }

        private void FullScreenButton_Click(object sender, RoutedEventArgs e)
        {
            // Full screen needs an image that has already been previewed or played.
            if (_currentEntry == null)
            {
                return;
            }

            FullscreenOverlay.Visibility = Visibility.Visible;
            UpdateFullscreenImage(_currentEntry.FullPath);
            ShowFullscreenControls();

            // The overlay is shown before the window switches presenter, so the image and controls
            // are already in place.
            _appWindow.SetPresenter(AppWindowPresenterKind.FullScreen);
        }

        private void BackToWindowButton_Click(object sender, RoutedEventArgs e)
        {
            FullscreenOverlay.Visibility = Visibility.Collapsed;
            // The overlay image is released and the hide timer stopped, so the timer cannot fire
            // after the window leaves full screen.
            FullscreenImage.Source = null;
            HideFullscreenControls();
            _fullscreenUiTimer.Stop();
            _appWindow.SetPresenter(AppWindowPresenterKind.Default);
        }

        private void FullscreenOverlay_PointerMoved(object sender, PointerRoutedEventArgs e)
        {
            if (FullscreenOverlay.Visibility != Visibility.Visible)
            {
                return;
            }

            ShowFullscreenControls();
        }

        private void ShowFullscreenControls()
        {
            if (FullscreenControlsPanel == null)
            {
                return;
            }

            FullscreenControlsPanel.Visibility = Visibility.Visible;
            // Stop then Start restarts the two-second countdown, so each pointer move pushes the
            // hide back; moves at 0 s and 1.5 s hide the controls at 3.5 s.
            _fullscreenUiTimer.Stop();
            _fullscreenUiTimer.Start();
        }

        private void HideFullscreenControls()
        {
            if (FullscreenControlsPanel == null)
            {
                return;
            }

            FullscreenControlsPanel.Visibility = Visibility.Collapsed;
        }

        private void FullscreenUiTimer_Tick(DispatcherQueueTimer sender, object args)
        {
            HideFullscreenControls();
        }

        private void PlayModeComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The index is cached for later reads; while playing, the snapshot is rebuilt in the
            // new order and the index realigned to the selected file, which ShowPlaybackEntry
            // keeps on the image being shown.
            _playMode = PlayModeComboBox?.SelectedIndex ?? _playMode;
            if (!_isPlaying)
            {
                return;
            }

            _playbackEntries = BuildPlaybackEntries();
            _playbackIndex = GetInitialPlaybackIndex();
        }

        private void TransitionModeComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            _transitionMode = TransitionModeComboBox?.SelectedIndex ?? _transitionMode;
        }

        /// <summary>
        /// Pushes the cached indexes into the combo boxes each time the flyout opens, so they show
        /// the current modes.
        /// </summary>
        private void SettingsFlyout_Opening(object sender, object e)
        {
            if (PlayModeComboBox != null)
            {
                PlayModeComboBox.SelectedIndex = _playMode;
            }

            if (TransitionModeComboBox != null)
            {
                TransitionModeComboBox.SelectedIndex = _transitionMode;
            }
        }

        private void UpdatePlayButtonState()
        {
            if (PlayButton == null)
            {
                return;
            }

            // Both play buttons mirror _isPlaying: a pause icon and tooltip while playing, a play
            // icon and tooltip otherwise.
            PlayButton.Icon = _isPlaying
                ? new SymbolIcon(Symbol.Pause)
                : new SymbolIcon(Symbol.Play);
            ToolTipService.SetToolTip(PlayButton, _isPlaying ? "暂停" : "播放");

            if (FullscreenPlayPauseButton != null)
            {
                FullscreenPlayPauseButton.Icon = _isPlaying
                    ? new SymbolIcon(Symbol.Pause)
                    : new SymbolIcon(Symbol.Play);
                ToolTipService.SetToolTip(FullscreenPlayPauseButton, _isPlaying ? "暂停" : "播放");
            }
        }

        /// <summary>
        /// A persisted folder together with its display name; Name is the last path segment.
        /// </summary>
        private sealed class FolderSource
        {
            public FolderSource(string path)
            {
                Path = path;
                // The trailing separator is trimmed first, so "D:\Photos\" gives "Photos"; a drive
                // root such as "D:\" leaves no segment, so the full path is shown instead.
                var name = System.IO.Path.GetFileName(path.TrimEnd(System.IO.Path.DirectorySeparatorChar));
                Name = string.IsNullOrEmpty(name) ? path : name;
            }

            public string Name { get; }

            public string Path { get; }
        }

        /// <summary>
        /// Immutable record of one image found by LoadImagesForFolder.
        /// </summary>
        private sealed class ImageEntry
        {
            public ImageEntry(string relativePath, string fullPath, string displayName)
            {
                RelativePath = relativePath;
                FullPath = fullPath;
                DisplayName = displayName;
            }

            public string RelativePath { get; }

            public string FullPath { get; }

            public string DisplayName { get; }
        }
    }
}
