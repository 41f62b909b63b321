using Xamarin.Forms;

namespace GarviRo.CustomRenderers
{
    /// <summary>
    /// An editor with its own placeholder label: the label, styled by PlaceHolderLabelStyle, shows
    /// EditorPlaceHolder while the text is empty; the editor is styled by EditorStyle and grows up
    /// to MaxHeight.
    /// </summary>
    public class CustomEditorGrid : ContentView
    {
        /// <summary>
        /// TwoWay so typing reaches the bound model through the editor's TextChanged handler.
        /// </summary>
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(CustomEditorGrid), null, BindingMode.TwoWay, propertyChanged: (b, o, n) => ((CustomEditorGrid)b).TextChanged());

        /// <summary>
        /// propertyChanged runs only on a change, so the defaults here are never pushed to the
        /// inner views; their own defaults apply until a value is set.
        /// </summary>
        public static readonly BindableProperty EditorPlaceHolderProperty =
            BindableProperty.Create(nameof(EditorPlaceHolder), typeof(string), typeof(CustomEditorGrid), null, propertyChanged: (b, o, n) => ((CustomEditorGrid)b).PlaceHolderLabel.Text = (string)n);

        public static readonly BindableProperty EditorStyleProperty =
            BindableProperty.Create(nameof(EditorStyle), typeof(Style), typeof(CustomEditorGrid), null, propertyChanged: (b, o, n) => ((CustomEditorGrid)b).TextEditor.Style = (Style)n);

        public static readonly BindableProperty PlaceHolderLabelStyleProperty =
            BindableProperty.Create(nameof(PlaceHolderLabelStyle), typeof(Style), typeof(CustomEditorGrid), null, propertyChanged: (b, o, n) => ((CustomEditorGrid)b).PlaceHolderLabel.Style = (Style)n);

        /// <summary>
        /// int.MaxValue by default, so there is no practical limit until one is set.
        /// </summary>
        public static readonly BindableProperty MaxLengthProperty =
            BindableProperty.Create(nameof(MaxLength), typeof(int), typeof(CustomEditorGrid), int.MaxValue, propertyChanged: (b, o, n) => ((CustomEditorGrid)b).TextEditor.MaxLength = (int)n);

        public static readonly BindableProperty MaxHeightProperty =
            BindableProperty.Create(nameof(MaxHeight), typeof(double), typeof(CustomEditorGrid), -1d, propertyChanged: (b, o, n) => ((CustomEditorGrid)b).TextEditor.MaxHeight = (double)n);

        private readonly CustomEditor TextEditor;
        private readonly Label PlaceHolderLabel;

        public CustomEditorGrid()
        {
            TextEditor = new CustomEditor
            {
                AutoSize = EditorAutoSizeOption.TextChanges,
                BackgroundColor = Color.Transparent
            };
            // Editor to property. TextChanged below writes back to the editor only when the two
            // differ, which stops them updating each other in a loop.
            TextEditor.TextChanged += (s, e) => Text = e.NewTextValue;
            // InputTransparent so taps on the placeholder reach the editor beneath it.
            PlaceHolderLabel = new Label { InputTransparent = true };
            // Both views share one grid cell, and the label is added last so it draws over the
            // editor.
            Content = new Grid
            {
                Children = { TextEditor, PlaceHolderLabel }
            };
        }

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public string EditorPlaceHolder
        {
            get => (string)GetValue(EditorPlaceHolderProperty);
            set => SetValue(EditorPlaceHolderProperty, value);
        }

        public Style EditorStyle
        {
            get => (Style)GetValue(EditorStyleProperty);
            set => SetValue(EditorStyleProperty, value);
        }

        public Style PlaceHolderLabelStyle
        {
            get => (Style)GetValue(PlaceHolderLabelStyleProperty);
            set => SetValue(PlaceHolderLabelStyleProperty, value);
        }

        public int MaxLength
        {
            get => (int)GetValue(MaxLengthProperty);
            set => SetValue(MaxLengthProperty, value);
        }

        public double MaxHeight
        {
            get => (double)GetValue(MaxHeightProperty);
            set => SetValue(MaxHeightProperty, value);
        }

        private void TextChanged()
        {
            if (TextEditor.Text != Text)
            {
                TextEditor.Text = Text;
            }
            // The placeholder shows for null text as well as for empty text.
            PlaceHolderLabel.IsVisible = string.IsNullOrEmpty(Text);
        }
    }
}
