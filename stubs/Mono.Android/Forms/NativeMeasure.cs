// Stand-in for the native views' own measurement (Android's View.onMeasure behind Forms' renderers), part of
// the Xamarin.Forms.Platform.Android stand-in: sizes that a phone's native controls would ask for.
using System;
using System.Linq;

namespace Xamarin.Forms.Platform.Android
{
    internal static class NativeMeasure
    {
        public static SizeRequest Measure(VisualElement view, double widthConstraint, double heightConstraint)
        {
            double width = double.IsInfinity(widthConstraint) || widthConstraint <= 0 ? PhoneDeviceInfo.Width : widthConstraint;
            switch (view)
            {
                case Label label:
                    return Text(PhoneScreen.TextOf(label), label.FontSize, label.LineBreakMode == LineBreakMode.WordWrap || label.LineBreakMode == LineBreakMode.CharacterWrap ? label.MaxLines : 1, width, 0, 0);
                case Button button:
                    var b = Text(button.Text, button.FontSize, 1, width, 32, 20);
                    return new SizeRequest(new Size(Math.Max(64, b.Request.Width), Math.Max(48, b.Request.Height)));
                case ImageButton _:
                    return new SizeRequest(new Size(48, 48));
                case Editor editor:
                    return Fill(width, Math.Max(96, Text(editor.Text, editor.FontSize, -1, width, 8, 24).Request.Height));
                case Entry _:
                case SearchBar _:
                case Picker _:
                case DatePicker _:
                case TimePicker _:
                    // These controls get fixed sizes here, whatever their content or theme, where
                    // Android's native views measure themselves.
                    return Fill(Math.Min(width, 200), 48);
                case Switch _:
                    return new SizeRequest(new Size(52, 32));
                case CheckBox _:
                    return new SizeRequest(new Size(32, 32));
                case Slider _:
                case Stepper _:
                    return Fill(Math.Min(width, 200), 40);
                case ActivityIndicator _:
                    return new SizeRequest(new Size(48, 48));
                case ProgressBar _:
                    return Fill(Math.Min(width, 200), 4);
                case WebView _:
                case ListView _:
                case TableView _:
                    return Fill(width, double.IsInfinity(heightConstraint) ? 400 : heightConstraint);
                default:
                    // Images (and views that show an image source) ask for their picture's size.
                    return new SizeRequest(new Size(Math.Min(width, 100), 100));
            }
        }

        private static SizeRequest Fill(double width, double height) => new SizeRequest(new Size(width, height), new Size(Math.Min(width, 40), height));

        private static SizeRequest Text(string text, double fontSize, int maxLines, double width, double padX, double padY)
        {
            if (fontSize <= 0 || double.IsNaN(fontSize))
                fontSize = 14;
            // Unlike Android, which measures text with the font's real glyph metrics, this stub
            // estimates it: each character is 0.55 of the font size wide and each line is 1.2 of
            // it high, rounded up.
            double charWidth = fontSize * 0.55;
            double lineHeight = Math.Ceiling(fontSize * 1.2);
            text = text ?? "";
            var paragraphs = text.Replace("\r", "").Split('\n');
            int perLine = Math.Max(1, (int)((width - padX) / charWidth));
            int lines = paragraphs.Sum(p => Math.Max(1, (int)Math.Ceiling(p.Length / (double)perLine)));
            if (maxLines > 0)
                lines = Math.Min(lines, maxLines);
            double textWidth = Math.Min(width - padX, paragraphs.Max(p => p.Length) * charWidth);
            if (text.Length == 0)
                textWidth = 0;
            return new SizeRequest(new Size(Math.Ceiling(textWidth + padX), lines * lineHeight + padY));
        }
    }
}
