/*
 * Holds one row of the import list: the report name, whether it is selected, its output format and
 * per-format conversion options. Each option setter raises PropertyChanged only when the value
 * really changes, so bound controls refresh without redundant events. Changing OutputFormat also
 * announces UseBandedListMode and clears it when the Page flag is gone.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using GrapeCity.ActiveReports.Rdl.Import;

namespace GrapeCity.ActiveReports.Imports.Win
{
    [Obfuscation(Feature = "renaming", Exclude = true)]
    class Report : INotifyPropertyChanged
    {
        /// <summary>
        /// Defaults: text boxes use SmartConvert and UseDvChart starts true; the other options
        /// start false or zero.
        /// </summary>
        private TextBoxConversionType _textBoxConversionType = TextBoxConversionType.SmartConvert;
        private OutputFormats _outputFormat;
        private bool _useTablixSmartConversion;
        private bool _useDvChart = true;
        private bool _useBandedListMode;

        /// <summary>
        /// Name and Import are plain properties and raise no change notification.
        /// </summary>
        public string Name { get; set; }
        public bool Import { get; set; }
        public TextBoxConversionType TextBoxConversionType
        {
            get { return _textBoxConversionType; }
            set 
            {
                if (_textBoxConversionType != value)
                {
                    _textBoxConversionType = value;
                    NotifyPropertyChanged("TextBoxConversionType");
                }
            }
        }

        public bool UseTablixSmartConversion  
        {
            get { return _useTablixSmartConversion; }
            set 
            {
                if (_useTablixSmartConversion != value)
                {
                    _useTablixSmartConversion = value;
                    NotifyPropertyChanged("UseTablixSmartConversion");
                }
            }
        }

        /// <summary>
        /// Also announces UseBandedListMode, whose enabled state depends on the Page flag. The
        /// option is then cleared silently when the Page flag is no longer set.
        /// </summary>
        public OutputFormats OutputFormat 
        {
            get { return _outputFormat; }
            set
            {
                if (_outputFormat != value)
                {
                    _outputFormat = value;
                    NotifyPropertyChanged("OutputFormat");
                    NotifyPropertyChanged("UseBandedListMode");
                    if (!UseBandedListModeEnabled)
                        _useBandedListMode = false;
                }
            }
        }

        public bool UseBandedListMode
        {
            get { return _useBandedListMode; }
            set
            {
                if (_useBandedListMode != value)
                {
                    _useBandedListMode = value;
                    NotifyPropertyChanged("UseBandedListMode");
                }
            }
        }

        public bool UseDvChart
        {
            get { return _useDvChart; }
            set
            {
                if (_useDvChart != value)
                {
                    _useDvChart = value;
                    NotifyPropertyChanged("UseDvChart");
                }
            }
        }



        /// <summary>
        /// True whenever the Page bit is set in OutputFormat, alone or combined with other flags.
        /// </summary>
        public bool UseBandedListModeEnabled
        {
            get { return (OutputFormat & OutputFormats.Page) != 0; }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged with the given property name, or does nothing when there are no
        /// subscribers.
        /// </summary>
        private void NotifyPropertyChanged(String p)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(p));
        }
    }
}
