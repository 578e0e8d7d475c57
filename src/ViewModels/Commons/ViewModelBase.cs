/*
 * Base view model that raises PropertyChanged under the caller's member name and gives each
 * instance its own cancellation source for derived classes.
 */
using System.Windows;
using System.ComponentModel;
using System.Threading;
using System.Runtime.CompilerServices;

namespace RalmeDor.ViewModels.Commons
{
    /// <summary>
    /// INotifyPropertyPropertyChangedを実装したviewmodelのベースクラス
    /// </summary>
    public abstract class ViewModelBase : INotifyPropertyChanged
    {
        protected Window aa;

        protected ViewModelBase()
        {
        }

        /// <summary>
        /// バインディングのプロパティの値を変更したときにイベントを呼び出して、値をビューに伝えます。
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // An explicit null name is dropped rather than raising a change for all properties.
            if (propertyName != null)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Created per instance; MainWindowViewModel passes it to the product-list load.
        /// </summary>
        protected CancellationTokenSource _cancellationTokenSource = new CancellationTokenSource();

    }
}
