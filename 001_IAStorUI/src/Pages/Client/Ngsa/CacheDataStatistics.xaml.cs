/*
 * A WPF user control that turns a cache statistics model into four colored regions and splits a
 * total bar width among them in proportion to their sizes. Setting StatisticsModel runs
 * CalculateRegionsWidth, which rebuilds CacheData from the model when its data is valid and then
 * gives each region its share of BarWidth. BarWidth should be set before StatisticsModel, since
 * only a StatisticsModel change recomputes the widths.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using IAStorViewModel.Pinning;

namespace IAStorUI.Pages.Client.Ngsa {
    /// <summary>
    /// Interaction logic for CacheDataStatistics.xaml
    /// </summary>
    public partial class CacheDataStatistics : UserControl {
        /// <summary>
        /// Total width shared by the segments; it has no change callback, so a new value takes
        /// effect only on the next StatisticsModel change.
        /// </summary>
        public static readonly DependencyProperty BarWidthProperty =
            DependencyProperty.Register("BarWidth", typeof(int), typeof(CacheDataStatistics), new PropertyMetadata(0));

        public static readonly DependencyProperty StatisticsModelProperty = DependencyProperty.Register("StatisticsModel", typeof(CacheDataStatisticsModel), typeof(CacheDataStatistics),
            new PropertyMetadata(null, CalculateRegionsWidth));

        public static readonly DependencyProperty CacheDataProperty =
            DependencyProperty.Register("CacheData", typeof(List<CacheRegionData>), typeof(CacheDataStatistics), new PropertyMetadata(null));

        public CacheDataStatistics() {
            InitializeComponent();
        }

        public int BarWidth {
            get { return (int)GetValue(BarWidthProperty); }
            set { SetValue(BarWidthProperty, value); }
        }

        public CacheDataStatisticsModel StatisticsModel {
            get { return (CacheDataStatisticsModel)GetValue(StatisticsModelProperty); }
            set { SetValue(StatisticsModelProperty, value); }
        }

        public List<CacheRegionData> CacheData {
            get { return (List<CacheRegionData>)GetValue(CacheDataProperty); }
            set { SetValue(CacheDataProperty, value); }
        }

        /// <summary>
        /// Any exception is swallowed, including the one from reading CacheDataValid on a null
        /// StatisticsModel, so CacheData keeps its previous value.
        /// </summary>
        private static void CalculateRegionsWidth(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            var self = d as CacheDataStatistics;
            if (self == null) {
                return;
            }

            try {
                var statsModel = self.StatisticsModel;
                // When the data is not valid, the existing CacheData list, if any, is kept and
                // only its widths are recomputed.
                if (statsModel.CacheDataValid) {
                    // Each size is the MB value divided by 1024, so 512 MB becomes 0.5 GB.
                    var cacheRegionsData = new List<CacheRegionData> {//       Converting from MB to GB
                        new CacheRegionData {Color = new SolidColorBrush(Color.FromArgb(255, 0, 60, 113)), Description = L10N.IAStorUI.PINNING_STATS_SYSTEM_FILES, Size = statsModel.SystemFileSizeMB * 1024 * 1024 / (1024.0 * 1024.0 * 1024.0), Unit = "GB"},
                        new CacheRegionData {Color = new SolidColorBrush(Color.FromArgb(255, 0, 113, 197)), Description = L10N.IAStorUI.PINNING_STATS_USER_PINNED, Size = statsModel.HardPinnedSizeMB * 1024 * 1024 / (1024.0 * 1024.0 * 1024.0), Unit ="GB" },
                        new CacheRegionData {Color = new SolidColorBrush(Color.FromArgb(255, 0, 174, 239)), Description = L10N.IAStorUI.PINNING_STATS_TOP_ACCESSED, Size = statsModel.TopAccessedMB * 1024 * 1024 / (1024.0 * 1024.0 * 1024.0), Unit ="GB" },
                        new CacheRegionData {Color = new SolidColorBrush(Color.FromArgb(255, 177, 186, 191)), Description = L10N.IAStorUI.PINNING_STATS_UNALLOCATED, Size = statsModel.UnallocatedMB * 1024 * 1024 / (1024.0 * 1024.0 * 1024.0), Unit = "GB" }
                    };
                    self.CacheData = cacheRegionsData;
                }

                if (self?.CacheData == null) {
                    return;
                }
                // A zero total (all sizes zero) gives every segment no width.
                var sum = self.CacheData.Sum(x => x.Size);
                foreach (var item in self.CacheData) {
                    // With BarWidth 400 and sizes 1, 1 and 2, the sum is 4 and the widths are 100,
                    // 100 and 200; the cast truncates, so sizes 1, 1 and 1 give 133 each and leave
                    // 1 unused.
                    item.BarWidth = sum > 0 ? (int)(self.BarWidth * item.Size / sum) : 0;
                }
            } catch {
                //ignore
            }
        }
    }

    /// <summary>
    /// One bar segment; BarWidth is filled in by the control, not by the model.
    /// </summary>
    public class CacheRegionData {
        public Brush Color { get; set; }
        public double Size { get; set; }
        /// <summary>
        /// Shows at most one decimal, so 1.0 reads "1" and 0.5 reads "0.5", using the current
        /// culture's separator.
        /// </summary>
        public string DisplayedSize => $"{Size:0.#}";
        public int BarWidth { get; set; }
        public string Description { get; set; }
        public string TooltipText { get; set; }
        public string Unit { get; set; }
    }
}
