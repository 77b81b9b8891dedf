/*
 * Settings window that shows the stored preferences and saves them on OK: language, temperature
 * and length units, brush width, five colours and four check boxes. Window_Loaded_1 reads each key
 * from xmlConfig and sets the matching control. btnOK_Click writes the controls back to xmlConfig
 * and also copies most values into the static Common settings and Languages, so the running
 * program sees them. Each combo box index maps to one fixed string, and both handlers must keep
 * the same mapping. Closing through the close button or Cancel leaves the configuration untouched.
 */
namespace ThermviewPro
{
    /// <summary>
    /// SetDialog.xaml 的交互逻辑
    /// </summary>
    public partial class SetDialog : System.Windows.Window
    {
        public SetDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Lets the user move the window by dragging the title label.
        /// </summary>
        private void lblTile_MouseDown_1(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        private void btnSetClose_Click_1(object sender, System.Windows.RoutedEventArgs e)
        {
            this.Close();
        }

        private void Window_Loaded_1(object sender, System.Windows.RoutedEventArgs e)
        {
            xmlConfig config = new xmlConfig();
            // A language code not listed here leaves the selection as it was; the index order 0 to
            // 7 must stay identical to the one in btnOK_Click.
            switch (config.ReadConfig("Language"))
            {
                case "en-US":
                    cboLanguage.SelectedIndex = 0;
                    break;
                case "zh-CN":
                    cboLanguage.SelectedIndex = 1;
                    break;
                case "zh-TW":
                    cboLanguage.SelectedIndex = 2;
                    break;
                case "de-DE":
                    cboLanguage.SelectedIndex = 3;
                    break;
                case "es-ES":
                    cboLanguage.SelectedIndex = 4;
                    break;
                case "fr-FR":
                    cboLanguage.SelectedIndex = 5;
                    break;
                case "it-IT":
                    cboLanguage.SelectedIndex = 6;
                    break;
                case "pt-PT":
                    cboLanguage.SelectedIndex = 7;
                    break;
            }

            // Units are stored as their literal symbols, so °F selects index 1; an unknown value
            // leaves the selection unchanged.
            switch (config.ReadConfig("TempUnit"))
            {
                case "°C":
                    cboTempUnit.SelectedIndex = 0;
                    break;
                case "°F":
                    cboTempUnit.SelectedIndex = 1;
                    break;
                case "K":
                    cboTempUnit.SelectedIndex = 2;
                    break;
            }

            switch (config.ReadConfig("LengthUnit"))
            {
                case "m":
                    cboLengthUnit.SelectedIndex = 0;
                    break;
                case "ft":
                    cboLengthUnit.SelectedIndex = 1;
                    break;
            }

            // Unlike the other combo boxes, an unrecognised or missing brush width falls back to
            // index 0, which is width 1.
            switch (config.ReadConfig("BrushWidth"))
            {
                case "1":
                    cboPenWidth.SelectedIndex = 0;
                    break;
                case "2":
                    cboPenWidth.SelectedIndex = 1;
                    break;
                case "3":
                    cboPenWidth.SelectedIndex = 2;
                    break;
                default:
                    cboPenWidth.SelectedIndex = 0;
                    break;
            }

            // Colours are stored as strings that ColorConverter parses, such as a #AARRGGBB hex
            // value or a colour name, and the result is cast to Color for the picker.
            string configStr = config.ReadConfig("BorderColor");
            this.ColorPicker5.SelectedColor = (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(configStr);

            configStr = config.ReadConfig("MaxTempColor");
            this.ColorPicker3.SelectedColor = (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(configStr);

            configStr = config.ReadConfig("MinTempColor");
            this.ColorPicker4.SelectedColor = (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(configStr);

            configStr = config.ReadConfig("SelectColor");
            this.ColorPicker1.SelectedColor = (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(configStr);

            configStr = config.ReadConfig("UnSelColor");
            this.ColorPicker2.SelectedColor = (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(configStr);

            // Flags are stored as the strings True or False, which Convert.ToBoolean parses
            // ignoring case.
            chkLock.IsChecked = System.Convert.ToBoolean(config.ReadConfig("Lock"));
            chkShowTemp.IsChecked = System.Convert.ToBoolean(config.ReadConfig("ShowTemp"));
            chkShowMaxTemp.IsChecked = System.Convert.ToBoolean(config.ReadConfig("ShowMaxTemp"));
            chkShowMinTemp.IsChecked = System.Convert.ToBoolean(config.ReadConfig("ShowMinTemp"));
        }

        /// <summary>
        /// Choosing a language has no immediate effect; the choice is applied only in btnOK_Click.
        /// </summary>
        private void cboLanguage_SelectionChanged_1(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
        }

        /// <summary>
        /// Closes without writing anything, so changes made in the dialog are discarded.
        /// </summary>
        private void btnCancel_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Each setting is handled twice: it is persisted through xmlConfig.WriteConfig and also
        /// assigned to the matching static field, so the running program picks up the new value.
        /// </summary>
        private void btnOK_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            xmlConfig config = new xmlConfig();

            // Index 1, for example, saves zh-CN, sets Languages.Type and passes the same code to
            // Languages.UpdateCulture. An index of -1, with nothing selected, matches no case and
            // leaves the language as it was.
            switch (cboLanguage.SelectedIndex)
            {
                case 0:
                    config.WriteConfig("Language", "en-US");
                    Languages.Type = "en-US";
                    Languages.UpdateCulture("en-US");
                    break;
                case 1:
                    config.WriteConfig("Language", "zh-CN");
                    Languages.Type = "zh-CN";
                    Languages.UpdateCulture("zh-CN");
                    break;
                case 2:
                    config.WriteConfig("Language", "zh-TW");
                    Languages.Type = "zh-TW";
                    Languages.UpdateCulture("zh-TW");
                    break;
                case 3:
                    config.WriteConfig("Language", "de-DE");
                    Languages.Type = "de-DE";
                    Languages.UpdateCulture("de-DE");
                    break;
                case 4:
                    config.WriteConfig("Language", "es-ES");
                    Languages.Type = "es-ES";
                    Languages.UpdateCulture("es-ES");
                    break;
                case 5:
                    config.WriteConfig("Language", "fr-FR");
                    Languages.Type = "fr-FR";
                    Languages.UpdateCulture("fr-FR");
                    break;
                case 6:
                    config.WriteConfig("Language", "it-IT");
                    Languages.Type = "it-IT";
                    Languages.UpdateCulture("it-IT");
                    break;
                case 7:
                    config.WriteConfig("Language", "pt-PT");
                    Languages.Type = "pt-PT";
                    Languages.UpdateCulture("pt-PT");
                    break;
            }

            switch (cboTempUnit.SelectedIndex)
            {
                case 0:
                    config.WriteConfig("TempUnit", "°C");
                    Common.TempUnit = "°C";
                    break;
                case 1:
                    config.WriteConfig("TempUnit", "°F");
                    Common.TempUnit = "°F";
                    break;
                case 2:
                    config.WriteConfig("TempUnit", "K");
                    Common.TempUnit = "K";
                    break;
            }

            switch (cboLengthUnit.SelectedIndex)
            {
                case 0:
                    config.WriteConfig("LengthUnit", "m");
                    Common.LengthUnit = "m";
                    break;
                case 1:
                    config.WriteConfig("LengthUnit", "ft");
                    Common.LengthUnit = "ft";
                    break;
            }

            // Width is stored as text but kept in Common.BrushWidth as an int; index 2 gives "3"
            // in the config and 3 in Common.
            switch (cboPenWidth.SelectedIndex)
            {
                case 0:
                    config.WriteConfig("BrushWidth", "1");
                    Common.BrushWidth = 1;
                    break;
                case 1:
                    config.WriteConfig("BrushWidth", "2");
                    Common.BrushWidth = 2;
                    break;
                case 2:
                    config.WriteConfig("BrushWidth", "3");
                    Common.BrushWidth = 3;
                    break;
            }

            // Colours are read from the Background of the five buttons; for a SolidColorBrush,
            // ToString gives a #AARRGGBB string that Window_Loaded_1 can parse back.
            config.WriteConfig("BorderColor", btnBorderColor.Background.ToString());
            Common.BorderColor = btnBorderColor.Background.ToString();

            config.WriteConfig("SelectColor", btnSelColor.Background.ToString());
            Common.SelectColor = btnSelColor.Background.ToString();

            config.WriteConfig("UnSelColor", btnUnSelColor.Background.ToString());
            Common.UnSelColor = btnUnSelColor.Background.ToString();

            config.WriteConfig("MaxTempColor", btnMaxColor.Background.ToString());
            Common.MaxTempColor = btnMaxColor.Background.ToString();

            config.WriteConfig("MinTempColor", btnMinColor.Background.ToString());
            Common.MinTempColor = btnMinColor.Background.ToString();

            // Lock is only persisted; unlike the other flags, no Common field is set for it here.
            config.WriteConfig("Lock", chkLock.IsChecked.ToString());

            config.WriteConfig("ShowTemp", chkShowTemp.IsChecked.ToString());
            // IsChecked is a nullable bool, so a checked or unchecked box gives True or False,
            // which Convert.ToBoolean turns back into a bool.
            Common.ShowTemp = System.Convert.ToBoolean(chkShowTemp.IsChecked.ToString());

            config.WriteConfig("ShowMaxTemp", chkShowMaxTemp.IsChecked.ToString());
            Common.ShowMaxTemp = System.Convert.ToBoolean(chkShowMaxTemp.IsChecked.ToString());

            config.WriteConfig("ShowMinTemp", chkShowMinTemp.IsChecked.ToString());
            Common.ShowMinTemp = System.Convert.ToBoolean(chkShowMinTemp.IsChecked.ToString());

            // The dialog closes only after every value has been written.
            this.Close();
        }
    }
}
