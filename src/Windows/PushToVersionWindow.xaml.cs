using JP_LPR_Server.Models;
using System.Windows;

namespace JP_LPR_Server.Windows
{
    public partial class PushToVersionWindow : Window
    {
        private readonly VersionModel _versionModel;

        public PushToVersionWindow(VersionModel versionModel, Window owner)
        {
            InitializeComponent();
            Owner = owner;
            _versionModel = versionModel;
            DataContext = versionModel;
        }

        private void OnOkClick(object sender, RoutedEventArgs e)
        {
            if (!_versionModel.IsValid)
            {
                MessageBox.Show(this, "Name is required.", "Push to version");
                return;
            }

            DialogResult = true;
        }
    }
}
