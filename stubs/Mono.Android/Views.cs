// Stand-in for Android.Views, Android.Views.InputMethods and Android.Widget (Mono.Android): the views the
// head's renderers and effects touch. They keep the values set on them (padding, colours, drawables, IME
// options...) and draw nothing; sizes stay 0 as nothing is laid out.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views.InputMethods;

namespace Android.Views
{
    [Flags]
    public enum GravityFlags
    {
        NoGravity = 0,
        Top = 48,
        Bottom = 80,
        Left = 3,
        Right = 5,
        CenterVertical = 16,
        CenterHorizontal = 1,
        Center = 17,
        Start = 8388611,
        End = 8388613
    }

    [Flags]
    public enum WindowManagerFlags
    {
        KeepScreenOn = 0x80,
        Fullscreen = 0x400,
        ForceNotFullscreen = 0x800,
        LayoutNoLimits = 0x200,
        TranslucentStatus = 0x4000000,
        DrawsSystemBarBackgrounds = unchecked((int)0x80000000)
    }

    public enum MotionEventActions
    {
        Down = 0,
        Up = 1,
        Move = 2,
        Cancel = 3
    }

    public enum KeyEventActions
    {
        Down = 0,
        Up = 1,
        Multiple = 2
    }

    public enum Keycode
    {
        Unknown = 0,
        Back = 4,
        Enter = 66,
        Del = 67
    }

    public enum ViewStates
    {
        Visible = 0,
        Invisible = 4,
        Gone = 8
    }

    public class Window : Java.Lang.Object
    {
        public WindowManagerFlags Flags { get; private set; }

        public void AddFlags(WindowManagerFlags flags) => Flags |= flags;
        public void ClearFlags(WindowManagerFlags flags) => Flags &= ~flags;
        public void SetFlags(WindowManagerFlags flags, WindowManagerFlags mask) => Flags = (Flags & ~mask) | (flags & mask);
        public void SetStatusBarColor(Color color) => StatusBarColor = color;
        public Color StatusBarColor { get; private set; }
    }

    public class MotionEvent : Java.Lang.Object
    {
        readonly float x, y;

        /// <summary>
        /// Android's MotionEvent has no public constructor (events come from MotionEvent.Obtain);
        /// here one is built directly.
        /// </summary>
        public MotionEvent(MotionEventActions action, float x, float y)
        {
            Action = action;
            this.x = x;
            this.y = y;
        }

        public MotionEventActions Action { get; }
        public float GetX() => x;
        public float GetY() => y;
    }

    public class KeyEvent : Java.Lang.Object
    {
        public KeyEvent(KeyEventActions action, Keycode code)
        {
            Action = action;
            KeyCode = code;
        }

        public KeyEventActions Action { get; }
        public Keycode KeyCode { get; }
    }

    public class View : Java.Lang.Object
    {
        IOnTouchListener touchListener;

        public View(Context context) => Context = context;

        public Context Context { get; }
        public virtual int Width { get; protected set; }
        public virtual int Height { get; protected set; }
        public int MeasuredWidth { get; protected set; }
        public int MeasuredHeight { get; protected set; }
        public int PaddingLeft { get; private set; }
        public int PaddingTop { get; private set; }
        public int PaddingRight { get; private set; }
        public int PaddingBottom { get; private set; }
        public Drawable Background { get; set; }
        public ViewStates Visibility { get; set; }
        /// <summary>
        /// True for every view here; Android starts it false on a plain View and true on ViewGroup.
        /// </summary>
        public bool WillNotDraw { get; private set; } = true;
        public float Elevation { get; set; }
        public Color OutlineSpotShadowColor { get; private set; }
        public Color OutlineAmbientShadowColor { get; private set; }

        public void SetPadding(int left, int top, int right, int bottom)
        {
            PaddingLeft = left;
            PaddingTop = top;
            PaddingRight = right;
            PaddingBottom = bottom;
        }

        public void SetBackground(Drawable background) => Background = background;
        public virtual void SetBackgroundColor(Color color) => Background = new ColorDrawable(color);
        public void SetWillNotDraw(bool willNotDraw) => WillNotDraw = willNotDraw;
        public void SetOutlineSpotShadowColor(int color) => OutlineSpotShadowColor = new Color(color);
        public void SetOutlineAmbientShadowColor(int color) => OutlineAmbientShadowColor = new Color(color);
        public void SetOnTouchListener(IOnTouchListener listener) => touchListener = listener;

        /// <summary>Nothing is drawn here; invalidating schedules nothing.</summary>
        public void Invalidate()
        {
        }

        /// <summary>Delivers a touch as Android would: to the touch listener first, then to the view.</summary>
        public virtual bool DispatchTouchEvent(MotionEvent e) => touchListener?.OnTouch(this, e) == true || OnTouchEvent(e);

        /// <summary>
        /// Always false here; Android's returns true for a clickable or long-clickable view.
        /// </summary>
        public virtual bool OnTouchEvent(MotionEvent e) => false;

        /// <summary>
        /// Always false and calls nothing; Android's hands the key to the key listener, then to
        /// OnKeyDown or OnKeyUp.
        /// </summary>
        public virtual bool DispatchKeyEvent(KeyEvent e) => false;

        protected virtual void OnDraw(Canvas canvas)
        {
        }

        /// <summary>
        /// AddView and RemoveView here never call these hooks; Android calls them as a view enters
        /// or leaves a window.
        /// </summary>
        protected virtual void OnAttachedToWindow()
        {
        }

        protected virtual void OnDetachedFromWindow()
        {
        }

        public interface IOnTouchListener : Android.Runtime.IJavaObject
        {
            bool OnTouch(View v, MotionEvent e);
        }
    }

    public class ViewGroup : View
    {
        readonly List<View> children = new List<View>();

        public ViewGroup(Context context) : base(context)
        {
        }

        public int ChildCount => children.Count;
        /// <summary>
        /// Never throws; Android throws IllegalStateException when the child already has a parent.
        /// </summary>
        public void AddView(View child) => children.Add(child);
        public void RemoveView(View child) => children.Remove(child);
        /// <summary>
        /// Throws ArgumentOutOfRangeException for an index out of range, where Android returns
        /// null.
        /// </summary>
        public View GetChildAt(int index) => children[index];
    }
}

namespace Android.Views.InputMethods
{
    public enum ImeAction
    {
        ImeNull = 0,
        None = 1,
        Go = 2,
        Search = 3,
        Send = 4,
        Next = 5,
        Done = 6,
        Previous = 7
    }
}

namespace Android.Widget
{
    using Android.Views;

    public class TextView : View
    {
        readonly Drawable[] compoundDrawables = new Drawable[4];
        readonly Dictionary<ImeAction, string> imeLabels = new Dictionary<ImeAction, string>();

        public TextView(Context context) : base(context)
        {
        }

        /// <summary>
        /// Starts null here; Android's TextView starts with empty text.
        /// </summary>
        public string Text { get; set; }
        public string Hint { get; set; }
        public Color CurrentTextColor { get; private set; }
        public Color CurrentHintTextColor { get; private set; }
        public GravityFlags Gravity { get; set; }
        public ImeAction ImeOptions { get; set; }
        public Android.Text.TextPaint Paint { get; } = new Android.Text.TextPaint();

        public event EventHandler<EditorActionEventArgs> EditorAction;

        public void SetTextColor(Color color) => CurrentTextColor = color;
        public void SetHintTextColor(Color color) => CurrentHintTextColor = color;
        /// <summary>
        /// One label per action id here; Android keeps one label and id, replaced on each call, and
        /// its GetImeActionLabel takes no argument.
        /// </summary>
        public void SetImeActionLabel(string label, ImeAction actionId) => imeLabels[actionId] = label;
        public string GetImeActionLabel(ImeAction actionId) => imeLabels.TryGetValue(actionId, out var label) ? label : null;

        /// <summary>Sets the start/top/end/bottom drawables from resource ids (0 = none); each becomes a 24x24 placeholder.</summary>
        public void SetCompoundDrawablesRelativeWithIntrinsicBounds(int start, int top, int end, int bottom)
        {
            var ids = new[] { start, top, end, bottom };
            for (var i = 0; i < 4; i++)
                compoundDrawables[i] = ids[i] == 0 ? null : new ResourceDrawable(ids[i]) { Bounds = new Rect(0, 0, 24, 24) };
        }

        public Drawable[] GetCompoundDrawables() => (Drawable[])compoundDrawables.Clone();

        /// <summary>The IME action key was pressed (what the keyboard does on a phone).</summary>
        public bool OnEditorAction(ImeAction actionCode)
        {
            var args = new EditorActionEventArgs(false, actionCode, null);
            EditorAction?.Invoke(this, args);
            // Returns Handled; Android's OnEditorAction returns nothing and, unless a listener
            // handles it, acts on Next, Previous and Done itself.
            return args.Handled;
        }

        public class EditorActionEventArgs : EventArgs
        {
            public EditorActionEventArgs(bool handled, ImeAction actionId, KeyEvent e)
            {
                Handled = handled;
                ActionId = actionId;
                Event = e;
            }

            public bool Handled { get; set; }
            public ImeAction ActionId { get; }
            public KeyEvent Event { get; }
        }

        sealed class ResourceDrawable : Drawable
        {
            public ResourceDrawable(int id) => ResourceId = id;

            public int ResourceId { get; }
        }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context)
        {
        }
    }

    public class ImageView : View
    {
        public ImageView(Context context) : base(context)
        {
        }

        public ColorFilter ColorFilter { get; private set; }
        public void SetColorFilter(ColorFilter filter) => ColorFilter = filter;
        public void ClearColorFilter() => ColorFilter = null;
    }

    public class CompoundButton : Button
    {
        public CompoundButton(Context context) : base(context)
        {
        }

        public bool Checked { get; set; }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context)
        {
        }
    }

    public class Switch : CompoundButton
    {
        public Switch(Context context) : base(context)
        {
        }

        public Drawable ThumbDrawable { get; set; } = new GradientDrawable();
        public Drawable TrackDrawable { get; set; } = new GradientDrawable();
    }

    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context)
        {
        }
    }
}

namespace Android.Text
{
    public class TextPaint : Android.Graphics.Paint
    {
    }
}
