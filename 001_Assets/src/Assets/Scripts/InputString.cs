/*
 * Collects up to ten typed characters from an allowed set into the attached GUIText, capitalising
 * the first one. Backspace deletes, Enter sends the text as a message to another object, and a '|'
 * cursor blinks at the end.
 */
using UnityEngine;

public class InputString : MonoBehaviour
{
    private int count = 0;
    private int cursorCounter = 0;
    private bool cursorOn = false;
    private char[] characters = new	char[] {'a','b','c','d','e','f','g','h','i','j','k','l','m','n','?','o','p','q','r','s','t','u','v','w','x','y','z','0','1','2','3','4','5','6','7','8','9','0','!','?','(',')','*','\0'};
    public string message = "";
    public GameObject messagee;

    void Update ()
    {
        // Remove the cursor added last frame before editing, so backspace and Enter act on the
        // real text.
        guiText.text = guiText.text.TrimEnd (new char[] {'|'});
        foreach (char typed in Input.inputString)
        {
            switch (typed)
            {
                case '\b':
                    if (guiText.text.Length != 0)
                    {
                        guiText.text = guiText.text.Substring (0, guiText.text.Length - 1);
                        count--;
                    }
                    break;
                case '\n':
                    if (messagee != null)
                    {
                        // The method name sent is the message field, with the typed text as its
                        // argument.
                        messagee.SendMessage(message,guiText.text);                 
                    }
                    break;
                case '\t':
                default:
                    // count tracks accepted characters, up to ten; characters not in the array are
                    // ignored.
                    if (count < 10)
                    {
						char c = char.ToLower(typed);
						if(System.Array.IndexOf(characters,c) > -1)
						{
							if(guiText.text.Length == 0)
								guiText.text += char.ToUpper(c);
							else			
                            	guiText.text += c;
							count++;
						}
                    }
                    break;
            }
        }
        if (cursorOn)
        {
            // The cursor toggles about every 51 frames and, while on, is appended again each
            // frame.
            if (cursorCounter > 50)
            {
                cursorCounter = 0;
                cursorOn = false;
            }
            else
            {
                guiText.text += '|';
            }
        }
        else
        {
            if (cursorCounter > 50)
            {
                cursorCounter = 0;
                cursorOn = true;
            }
        }
        cursorCounter++;
    }
}
