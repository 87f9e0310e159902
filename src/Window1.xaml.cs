/*
 * Window that closes itself about three seconds after it loads; a separate thread sleeps for that
 * time and then hands the Close call back to the window's thread.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Threading;
using System.Windows.Media.Effects;


namespace NetworkSettings
{
    /// <summary>
    /// Window1.xaml 的交互逻辑
    /// </summary>
    public partial class Window1 : Window
    {
        
        public Window1()
        {   
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Thread thread = new Thread(new ThreadStart(CloseWin));//延时关闭任务栏
            thread.Start();
        }
        private void CloseWin()
        {
            Thread.Sleep(3000);
            // Close must run on the window's own thread, so Invoke marshals it through the
            // Dispatcher and waits for it to finish.
            Dispatcher.Invoke(new Action(() =>
                {
                    this.Close();
                }), null);
        }
    }
}
