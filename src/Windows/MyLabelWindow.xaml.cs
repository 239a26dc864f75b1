using JP_LPR_Server.Base;
using JP_LPR_Server.Helpers;
using JP_LPR_Server.Models;
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace JP_LPR_Server.Windows
{
    public partial class MyLabelWindow : Window
    {
        private readonly TrainModelTypeEnum _type;
        private readonly ObservableCollection<TrainImageModel> _images;
        private Process _server;

        public MyLabelWindow(TrainModelTypeEnum type, ObservableCollection<TrainImageModel> images)
        {
            InitializeComponent();
            _type = type;
            _images = images;
            // MyLabel's server lives as long as the window.
            Closed += (sender, e) =>
            {
                if (_server != null && !_server.HasExited)
                {
                    _server.Kill();
                }
            };
        }

        public async Task InitializeAsync()
        {
            int port = MyLabelHelper.GetFreePort();
            _server = await Task.Run(() => MyLabelHelper.StartMyLabelServer(_type, port));
            await Browser.EnsureCoreWebView2Async();
            string images = string.Join(",", _images.Select(x => x.ImageName));
            Browser.CoreWebView2.Navigate("http://127.0.0.1:" + port + "/?images=" + Uri.EscapeDataString(images));
        }
    }
}
