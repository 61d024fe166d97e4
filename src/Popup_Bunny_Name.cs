/*
 * Edits a name through the touch screen keyboard. With a selected bunny it renames that bunny
 * live; without one it sends the result to a responder. Show opens the keyboard and registers
 * TTUpdate, which filters each change, mirrors it to the label and the bunny, and hides the popup
 * when the keyboard is done. Hide unregisters TTUpdate, and Exit_Popup reports the result and
 * clears selectedBunny and targetResponder for the next use.
 */
using UnityEngine;
using System;
using System.Text.RegularExpressions;


public class Popup_Bunny_Name : Popup
{
    public exSpriteFont nameField;
    TouchScreenKeyboard myKeyboard;
    string lastKeyboardText = string.Empty;

    public Transform selectedBunny = null;
    public ButtonResponder targetResponder = null;

    public string defaultName = "New Player";
    
    public void OnSubmit()
    {
        Hide();
    }

    public override void Show()
    {
        string bunnyName = string.Empty;
		
		if (selectedBunny != null)
		{
            bunnyName = selectedBunny.name;
            titleLabel.text = "Edit Name";
		}
		else
		{
            bunnyName = defaultName;
            titleLabel.text = "New User";
		}

        myKeyboard = TouchScreenKeyboard.Open(bunnyName);

        base.Show();
        UpdateUI();

        IntervalControl.registerFrameCallBack(TTUpdate, 5, true);
    }

    public override void Hide()
    {
        IntervalControl.removeFrameCallBack(TTUpdate);
        base.Hide();
    }

    void TTUpdate(float deltaTime)
    {
        if (myKeyboard.text != lastKeyboardText)
        {
            // Only letters, digits, whitespace and dots are kept, and the text is then cut to 20
            // characters, so "Bun!ny #2" becomes "Bunny 2". The typing sound plays only when no
            // cut was needed.
            myKeyboard.text = Regex.Replace(myKeyboard.text, @"[^a-zA-Z0-9\s\.]", string.Empty);
            if (myKeyboard.text.Length > 20)
            {
                myKeyboard.text = myKeyboard.text.Substring(0, 20);
            }
			else
			{
				AudioManager.PlaySound("Typing");
			}
			
            // An empty name is shown and stored as "No Name", while the keyboard text itself stays
            // empty.
            if (string.IsNullOrEmpty(myKeyboard.text))
            {
                nameField.text = "No Name";
			    if (selectedBunny != null)
			    {
                    selectedBunny.name = "No Name";
                }
            }
            else
            {
                nameField.text = myKeyboard.text;
			    if (selectedBunny != null)
			    {
                    selectedBunny.name = myKeyboard.text;
                }
            }
			if (selectedBunny != null)
			{
				Zone.instance.popup_Bunny_Actions.UpdateUI();
            }

            lastKeyboardText = myKeyboard.text;
        }

        if (myKeyboard.done)
        {
            Hide();
        }
    }
    public override void ButtonRelease(string inAction)
    {
        base.ButtonRelease(inAction);
    }

    public override void Exit_Popup()
    {
        if (selectedBunny != null)
        {
            MonoSingleton<QuestData>.instance.IncrementQuestWithID("0x512bd78f001c02ba", 1);
		    Zone.instance.popup_Bunny_Actions.UpdateUI();
        }
		else if (targetResponder != null)
		{
            // The responder receives "Name:" followed by the label text, for example "Name:No
            // Name" when the field was left empty.
            targetResponder.ButtonRelease("Name:" + nameField.text);
        }

		base.Exit_Popup();

        myKeyboard.active = false;
        selectedBunny = null;
        targetResponder = null;
		
        AnalyticsControl.popModal();
    }
}
