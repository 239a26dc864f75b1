using JP_LPR_Server.ViewModels;
using System.Windows;

namespace JP_LPR_Server.Windows
{
    public partial class TrainModelWindow : Window
    {
        public TrainModelWindow(TrainModelViewModel vm, MainWindow owner)
        {
            InitializeComponent();
            Owner = owner;
            DataContext = vm;
        }
    }
}
