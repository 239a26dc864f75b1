using System.Windows;

namespace JP_LPR_Server
{
    public partial class App : Application
    {
    }
}
