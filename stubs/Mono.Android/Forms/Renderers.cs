// Stand-in for the renderer side of Xamarin.Forms.Platform.Android: ExportRenderer and its lookup, the
// renderer base classes (a renderer is itself a native view, as on Android), the list renderer with its
// native list, ElementChangedEventArgs and Color.ToAndroid.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        /// <summary>Used as [assembly: ExportRenderer(typeof(TheElement), typeof(TheRenderer))].</summary>
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target)
        {
            Element = handler;
            Renderer = target;
        }

        internal Type Element { get; }

        internal Type Renderer { get; }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement OldElement { get; }

        public TElement NewElement { get; }
    }

    /// <summary>What the screen needs of any renderer: its element and the native view a finger touches.</summary>
    internal interface IPhoneRenderer
    {
        VisualElement Element { get; }

        global::Android.Views.View TouchView { get; }

        void Attach(VisualElement element);
    }

    public class VisualElementRenderer<TElement> : global::Android.Views.View, IPhoneRenderer where TElement : VisualElement
    {
        public VisualElementRenderer(global::Android.Content.Context context) : base(context)
        {
        }

        public TElement Element { get; private set; }

        public event EventHandler<ElementChangedEventArgs<TElement>> ElementChanged;

        VisualElement IPhoneRenderer.Element => Element;

        global::Android.Views.View IPhoneRenderer.TouchView => NativeTouchView;

        internal virtual global::Android.Views.View NativeTouchView => this;

        void IPhoneRenderer.Attach(VisualElement element) => SetElement((TElement)element);

        /// <summary>
        /// Only swaps the element and its PropertyChanged handler and raises ElementChanged; the
        /// Android renderer also creates renderers for the child elements and tracks layout and
        /// visual properties such as background and opacity.
        /// </summary>
        public void SetElement(TElement element)
        {
            var old = Element;
            if (old != null)
                old.PropertyChanged -= OnElementPropertyChanged;
            Element = element;
            if (element != null)
                element.PropertyChanged += OnElementPropertyChanged;
            OnElementChanged(new ElementChangedEventArgs<TElement>(old, element));
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TElement> e) => ElementChanged?.Invoke(this, e);

        /// <summary>
        /// Empty in this stub, while the Android base reacts to properties such as IsEnabled and
        /// raises its ElementPropertyChanged event.
        /// </summary>
        protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }
    }

    public class ViewRenderer<TView, TNativeView> : VisualElementRenderer<TView> where TView : View where TNativeView : global::Android.Views.View
    {
        public ViewRenderer(global::Android.Content.Context context) : base(context)
        {
        }

        public TNativeView Control { get; private set; }

        internal override global::Android.Views.View NativeTouchView => (global::Android.Views.View)Control ?? this;

        protected void SetNativeControl(TNativeView control) => Control = control;
    }

    public class ListViewRenderer : ViewRenderer<ListView, global::Android.Widget.ListView>
    {
        public ListViewRenderer(global::Android.Content.Context context) : base(context)
        {
        }

        /// <summary>
        /// Only the native list with its scrollbar setting is made here, while the Android renderer
        /// also gives the list an adapter that renders the cells and wraps it in a pull-to-refresh
        /// layout.
        /// </summary>
        protected override void OnElementChanged(ElementChangedEventArgs<ListView> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement != null && Control == null)
                SetNativeControl(new global::Android.Widget.ListView(Context) { VerticalScrollBarEnabled = e.NewElement.VerticalScrollBarVisibility != ScrollBarVisibility.Never });
        }
    }

    public static class ColorExtensions
    {
        public static global::Android.Graphics.Color ToAndroid(this Color self)
        {
            if (self.IsDefault)
                return new global::Android.Graphics.Color(0, 0, 0, 255);
            byte C(double v) => (byte)Math.Round(Math.Max(0, Math.Min(1, v)) * 255);
            return new global::Android.Graphics.Color(C(self.R), C(self.G), C(self.B), C(self.A));
        }
    }

    /// <summary>The renderers the loaded assemblies register with [assembly: ExportRenderer].</summary>
    internal static class RendererRegistry
    {
        private static readonly object sync = new object();
        private static readonly Dictionary<Type, Type> handlers = new Dictionary<Type, Type>();
        private static readonly HashSet<Assembly> scanned = new HashSet<Assembly>();
        private static bool listening;

        public static void ScanLoadedAssemblies()
        {
            lock (sync)
            {
                if (!listening)
                {
                    listening = true;
                    AppDomain.CurrentDomain.AssemblyLoad += (s, e) => Scan(e.LoadedAssembly);
                }
            }
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
                Scan(assembly);
        }

        private static void Scan(Assembly assembly)
        {
            lock (sync)
            {
                if (!scanned.Add(assembly) || assembly.IsDynamic)
                    return;
            }
            object[] attributes;
            try
            {
                attributes = assembly.GetCustomAttributes(typeof(ExportRendererAttribute), false);
            }
            catch (Exception)
            {
                return;
            }
            lock (sync)
                foreach (ExportRendererAttribute attribute in attributes)
                    handlers[attribute.Element] = attribute.Renderer;
        }

        /// <summary>The renderer registered for the element's type or its nearest base type; null when none.</summary>
        public static Type RendererFor(Type elementType)
        {
            lock (sync)
            {
                for (var t = elementType; t != null; t = t.BaseType)
                    if (handlers.TryGetValue(t, out var handler))
                        return handler;
            }
            return null;
        }
    }
}
