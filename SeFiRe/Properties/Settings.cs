using System.Configuration;

namespace SeFiRe.Properties
{
    /// <summary>
    /// User-scoped settings, read and written by name through Settings.Default["…"]; a name
    /// without a property here throws SettingsPropertyNotFoundException.
    /// </summary>
    internal sealed partial class Settings : ApplicationSettingsBase
    {
        private static readonly Settings defaultInstance = (Settings) Synchronized(new Settings());

        public static Settings Default => defaultInstance;

        /// <summary>
        /// A ClassifierTypeEnum value as int; 2 is FourClassLogistic.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("2")]
        public int ClassifierType
        {
            get => (int) this["ClassifierType"];
            set => this["ClassifierType"] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("50")]
        public int SegmentationSensitivity
        {
            get => (int) this["SegmentationSensitivity"];
            set => this["SegmentationSensitivity"] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("10")]
        public float MinSegmentLengthInSec
        {
            get => (float) this["MinSegmentLengthInSec"];
            set => this["MinSegmentLengthInSec"] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool UseSegmentLengthProbability
        {
            get => (bool) this["UseSegmentLengthProbability"];
            set => this["UseSegmentLengthProbability"] = value;
        }
    }
}
