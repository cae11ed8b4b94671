/*
 * Sets localized text on Android widgets and dialogs and switches buttons between enabled and
 * disabled colours. The localization methods read the LangStrings dictionary of the
 * SharedAppManager instance held in a field. The widget setters leave a widget unchanged when the
 * key is missing, while the alert and message helpers fall back to the key text itself.
 */
using Android.Content;
using Android.Graphics;
using Android.Widget;
using AlteRix;
using System;
using System.Collections.Generic;
using Android.Content.Res;
using SYDALIX.Utility;

namespace SYDALIX
{
    public class UIStyles
    {
        /// <summary>
        /// Captured once per UIStyles object, so every method reads this one manager's LangStrings.
        /// </summary>
        private SharedAppManager sharedAppManager = SharedAppManager.Instance;
        public void EnableButton(Button button)
        {
            button.Enabled = true;
            button.SetBackgroundColor(Color.Red);
        }
        public void DisableButton(Button button)
        {
            button.Enabled = false;
            // The disabled colour is a resource resolved through the button's own Context.
            button.SetBackgroundColor(Helper.GetColor(button.Context, Resource.Color.table_bottom_ruling_line_color));
        }

        /// <summary>
        /// The event name is appended only when the localized text contains "LOCATION" or "DATE" in
        /// any case. "Start date" with "Audit" gives "Start date Audit", and an empty event name
        /// leaves a trailing space. LangStrings must be non-null here, since it is not checked as
        /// it is in the alert helpers.
        /// </summary>
        public void AddLangStringsToLabel(string keyToAdd, TextView label, bool isMandatory = false, string eventname = "")
        {
            if (sharedAppManager.LangStrings.ContainsKey(keyToAdd))
            {
                var item = sharedAppManager.LangStrings.GetValueOrDefault(keyToAdd);
                if (item.ToUpper().Contains("LOCATION"))
                {
                    label.Text = $"{item} {eventname}";
                }
                else if (item.ToUpper().Contains("DATE"))
                {
                    label.Text = $"{item} {eventname}";
                }
                else
                {
                    label.Text = $"{item}";

                }
            }

        }

        public void AddLangStringsToButton(string keyToAdd, Button button)
        {
            if (sharedAppManager.LangStrings.ContainsKey(keyToAdd))
            {
                button.Text = sharedAppManager.LangStrings.GetValueOrDefault(keyToAdd);
            }
        }

        /// <summary>
        /// EditText derives from TextView, so an EditText argument binds to this overload. Both
        /// overloads set the hint, not the text.
        /// </summary>
        public void AddLangStringsToText(string keyToAdd, EditText textField)
        {
            if (sharedAppManager.LangStrings.ContainsKey(keyToAdd))
            {
                textField.Hint = sharedAppManager.LangStrings.GetValueOrDefault(keyToAdd);
            }
        }
        public void AddLangStringsToText(string keyToAdd, TextView textField)
        {
            if (sharedAppManager.LangStrings.ContainsKey(keyToAdd))
            {
                textField.Hint = sharedAppManager.LangStrings.GetValueOrDefault(keyToAdd);
            }
        }

        //added new method to display langauge strings for dropdown
        public void AddLangStringsToSpinner(string keyToAdd, Spinner textField)
        {
            if (sharedAppManager.LangStrings.ContainsKey(keyToAdd))
            {
                textField.Prompt = sharedAppManager.LangStrings.GetValueOrDefault(keyToAdd);
            }
        }

        /// <summary>
        /// Title, message and button text are each looked up separately. Each is shown as given
        /// when LangStrings is null, empty or lacks the key, and the dialog is shown only after all
        /// three are set.
        /// </summary>
        public void AddLangStringsToAlert(string tileToAdd, string msgToAdd, string btnTextToAdd, Android.App.AlertDialog alertView)
        {
            try
            {
                if (sharedAppManager.LangStrings != null && (sharedAppManager.LangStrings?.Count > 0) && sharedAppManager.LangStrings.ContainsKey(tileToAdd))
                {
                    alertView.SetTitle(sharedAppManager.LangStrings.GetValueOrDefault(tileToAdd));
                }
                else
                {
                    alertView.SetTitle(tileToAdd);
                }
                if (sharedAppManager.LangStrings != null && (sharedAppManager.LangStrings?.Count > 0) && sharedAppManager.LangStrings.ContainsKey(msgToAdd))
                {
                    alertView.SetMessage(sharedAppManager.LangStrings.GetValueOrDefault(msgToAdd));
                }
        else
                {
                    alertView.SetMessage(msgToAdd);
                }
                if (sharedAppManager.LangStrings != null && (sharedAppManager.LangStrings?.Count > 0) && sharedAppManager.LangStrings.ContainsKey(btnTextToAdd))
                {
                    alertView.SetButton(sharedAppManager.LangStrings.GetValueOrDefault(btnTextToAdd), handllerNotingButton);
                }
                else
                {
                    alertView.SetButton(btnTextToAdd, handllerNotingButton);
                }
                alertView.Show();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        private void handllerNotingButton(object sender, Android.Content.DialogClickEventArgs e)
        {
            var button = (sender as Android.App.AlertDialog).GetButton(e.Which);
        }
        /// <summary>
        /// Returns the translation for the key, or the key itself when LangStrings is null, empty
        /// or has no entry.
        /// </summary>
        public string AddLangStringsMessage(string tileToAdd)
        {
            var text = tileToAdd;
            try
            {
                if (sharedAppManager.LangStrings != null && (sharedAppManager.LangStrings?.Count > 0) && sharedAppManager.LangStrings.ContainsKey(tileToAdd))
                {
                    text = sharedAppManager.LangStrings.GetValueOrDefault(tileToAdd);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return text;
        }

        /// <summary>
        /// Uses the same lookup and fallback as AddLangStringsMessage.
        /// </summary>
        public string AddLangStringsMessageTimeout(string tileToAdd)
        {
            var text = tileToAdd;
            try
            {
                if (sharedAppManager.LangStrings != null && (sharedAppManager.LangStrings?.Count > 0) && sharedAppManager.LangStrings.ContainsKey(tileToAdd))
                {
                    text = sharedAppManager.LangStrings.GetValueOrDefault(tileToAdd);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return text;
        }
    }
}
