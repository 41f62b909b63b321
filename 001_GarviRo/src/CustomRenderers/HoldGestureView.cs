using System.Windows.Input;
using Xamarin.Forms;

namespace GarviRo.CustomRenderers
{
    /// <summary>
    /// A grid row that tells a click from a long click. A tap runs ItemClickedCommand; a long
    /// click, which only the platform can detect, is reported by the platform renderer through
    /// RaiseLongClick and runs LongClickedCommand. Both get the row's BindingContext.
    /// </summary>
    public class HoldGestureView : Grid
    {
        public static readonly BindableProperty ItemClickedCommandProperty =
            BindableProperty.Create(nameof(ItemClickedCommand), typeof(ICommand), typeof(HoldGestureView), null);

        public static readonly BindableProperty LongClickedCommandProperty =
            BindableProperty.Create(nameof(LongClickedCommand), typeof(ICommand), typeof(HoldGestureView), null);

        public HoldGestureView()
        {
            var tap = new TapGestureRecognizer();
            tap.Tapped += (s, e) => RaiseClick();
            GestureRecognizers.Add(tap);
        }

        public ICommand ItemClickedCommand
        {
            get => (ICommand)GetValue(ItemClickedCommandProperty);
            set => SetValue(ItemClickedCommandProperty, value);
        }

        public ICommand LongClickedCommand
        {
            get => (ICommand)GetValue(LongClickedCommandProperty);
            set => SetValue(LongClickedCommandProperty, value);
        }

        public void RaiseClick()
        {
            Execute(ItemClickedCommand);
        }

        public void RaiseLongClick()
        {
            Execute(LongClickedCommand);
        }

        private void Execute(ICommand command)
        {
            if (command?.CanExecute(BindingContext) == true)
            {
                command.Execute(BindingContext);
            }
        }
    }
}
