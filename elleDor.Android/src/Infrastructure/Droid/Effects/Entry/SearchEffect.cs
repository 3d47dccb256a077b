/*
 * Adds a clear button to an Android EditText. A text watcher shows a clear icon at the end of the
 * field while characters are typed, a touch listener empties the field when that icon is tapped,
 * and losing focus hides the icon. The watcher and the touch listener share no state; each reads
 * the icon back from the view's compound drawables.
 */
using System;

using Android.Graphics.Drawables;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ExportEffect(typeof(Infrastructure.Droid.Effects.Entry.SearchEffect), "Effects.Entry.SearchEffect")]

namespace Infrastructure.Droid.Effects.Entry
{
    public class SearchEffect : PlatformEffect
    {
        protected override void OnAttached()
        {
            ConfigureControl();
        }

        protected override void OnDetached()
        {

        }

        void ConfigureControl()
        {
            // The cast assumes the effect is attached to a control that is an EditText, such as an
            // Entry; any other control throws InvalidCastException here.
            var editText = (EditText)Control;
            editText.AddTextChangedListener(new OnTextChangedListener(editText));
            editText.FocusChange += EditText_FocusChange;
        }

        void EditText_FocusChange(object sender, View.FocusChangeEventArgs e)
        {
            var editText = (EditText)sender;
            // Only losing focus acts here; gaining focus leaves the field without the icon until
            // the next text change brings it back.
            if (!e.HasFocus)
            {
                editText.SetCompoundDrawablesRelativeWithIntrinsicBounds(0, 0, 0, 0);
            }
        }

        public class OnTextChangedListener : Java.Lang.Object, ITextWatcher
        {
            EditText _editText;
            public OnTextChangedListener(EditText editText)
            {
                _editText = editText;
            }

            public void AfterTextChanged(IEditable s)
            {
            }
            public void BeforeTextChanged(Java.Lang.ICharSequence s, int start, int count, int after)
            {

            }
            public void OnTextChanged(Java.Lang.ICharSequence s, int start, int before, int count)
            {
                // count is the number of characters that replaced the changed range, so a pure
                // deletion gives 0 and removes the icon even if text remains.
                if (count == 0)
                    _editText.SetCompoundDrawablesRelativeWithIntrinsicBounds(0, 0, 0, 0);
                else
                {
                    _editText.SetCompoundDrawablesRelativeWithIntrinsicBounds(0, 0, Xamarin.Forms.Platform.Android.Resource.Drawable.abc_ic_clear_material, 0);
                    // Each change that inserts characters installs a new touch listener, replacing
                    // the one set before.
                    _editText.SetOnTouchListener(new OnDrawableTouchListener());
                }
            }

           

        }

        public class OnDrawableTouchListener : Java.Lang.Object, View.IOnTouchListener
        {
            public bool OnTouch(View v, MotionEvent e)
            {
                if (v is EditText)
                {
                    EditText editText = (EditText)v;
                    if (e.Action == MotionEventActions.Up)
                    {
                        if (editText.Text != null)
                            editText.SetCompoundDrawablesRelativeWithIntrinsicBounds(0, 0, Xamarin.Forms.Platform.Android.Resource.Drawable.abc_ic_clear_material, 0);
                        // Index 2 is the right slot of the left, top, right, bottom array; null
                        // there means no icon is shown, so the tap falls through.
                        if (editText.GetCompoundDrawables()[2] != null)
                        {
                            bool isClearButtonClicked = false;
                            // The hit area runs from the view's right edge back by the icon width;
                            // e.g. Width 1000 and icon width 48 match X 952 and above.
                            if (e.GetX() >= (editText.Width - editText.GetCompoundDrawables()[2].Bounds.Width()))
                            {
                                isClearButtonClicked = true;
                            }

                            if (isClearButtonClicked)
                            {
                                editText.Text = string.Empty;
                                return true;
                            }
                        }
                    }
                }

                // Returning false lets the EditText handle the touch normally, for example to
                // place the cursor.
                return false;
            }
        }
    }
}
