using System.Windows.Controls;

namespace MelbeRa
{
    public partial class VersionOverlay : UserControl
    {
        public VersionOverlay()
        {
            InitializeComponent();
        }

        public void ShowVersionInfo(string version, string eula, string copyright)
        {
            // Visibility is set on the control itself, which is what MainWindow checks when Z
            // toggles the overlay off.
            VersionText.Text = $"Version: {version}";
            EULAText.Text = eula;
            CopyrightText.Text = copyright;
            OverlayControl.Visibility = System.Windows.Visibility.Visible;
        }

    }
}
