/*
 * Resolves keys that begin with "#digits_format " to a word form picked by the digits of a number,
 * and passes every other key to the wrapped resolver. Such a key carries parenthesised groups.
 * With the resolver constructor, the first group names a value to resolve; with the value
 * constructor, that group is absent and the argument's text is used. The next group names a text
 * from TextManager that maps digit patterns to a form number, and the last group lists the forms.
 */
using System;
using UnityEngine;

namespace Common
{
    /*
     * Examples:
     * "#digits_format (Count)(IntValue)(#1,x=1)(#2,x=2,3,4,x1x2)(#3,x1x2x3x4xx)(#0,.)" 
     * */
    public class DigitsFormat
    {
        public DigitsFormat (ContextKeyResolver theContext)
        {
            mContext = theContext;
            mValue = String.Empty;
        }


        public DigitsFormat (object theArg)
        {
            mContext = null;
            mValue = theArg.ToString ();
        }


        /// <summary>
        /// Has the same parameters as a ContextKeyResolver and does nothing once theResult is
        /// already true.
        /// </summary>
        public void OnContextParam(string theName, ref string theValue, ref bool theResult)
        {
            if (theResult)
                return;

            if (theName.StartsWith (TagName))
            {
                int nextChar = TagName.Length;
                string argumentName = String.Empty;
                string argumentValue = String.Empty;

                if (mValue == String.Empty)
                {
                    nextChar = _Parse (theName, nextChar, ref argumentName);
                    if (argumentName == String.Empty)
                        return;

                    bool success = false;
                    if (mContext != null)
                        mContext (argumentName, ref argumentValue, ref success);
                    if (false == success)
                        return;
                }
                else
                {
                    argumentValue = mValue;
                }

                int value;
                // A value that is not an integer resolves the key to an empty string.
                if (false == Int32.TryParse (argumentValue, out value))
                {
                    theValue = String.Empty;
                    theResult = true;
                    return;
                }

                nextChar = _Parse (theName, nextChar, ref argumentName);
                if (argumentName == String.Empty)
                    return;

                // The patterns come from the localized text named in the key; a negative index
                // means no pattern matched and no default was set, so the key stays unresolved.
                int form = _GetFormIndex (TextManager.Singleton.GetText (argumentName), argumentValue);
                if (form < 0)
                    return;

                _Parse(theName, nextChar, ref argumentName);
                if (argumentName == String.Empty)
                    return;

                theValue = _GetForm(argumentName, form);
                theResult = true;
            }
            else
            {
                if (mContext != null)
                    mContext (theName, ref theValue, ref theResult);
            }
        }


        protected int _Parse (string theText, int theIndex, ref string theValue)
        {
            // Takes the text between the next "(" and the first ")" found from theIndex and
            // returns the position just past ")"; when no "(" remains it returns the text length
            // and leaves theValue as it was.
            int open = theText.IndexOf ('(', theIndex);
            if (open >= 0)
            {
                int close = theText.IndexOf (')', theIndex);
                if (close >= 0)
                {
                    theValue = theText.Substring (open + 1, close - open - 1);
                }
                return close + 1;
            }
            else
            {
                return theText.Length;
            }
        }


        protected bool _Compare (string theFormatString, string theValue)
        {
            // Patterns are compared right-aligned, and 'x' matches any character: "x1" matches
            // "1", "21" and "111", while "1" matches only "1". A pattern of a different length
            // must start with 'x'.
            int offset = theValue.Length - theFormatString.Length;
            if (offset != 0)
                if (theFormatString [0] != 'x')
                    return false;
            for (int i = theFormatString.Length - 1; i >= 0; i--)
            {
                if (theFormatString [i] != 'x')
                {
                    if (i + offset < 0 || theValue [i + offset] != theFormatString [i])
                        return false;
                }
            }
            return true;
        }


        protected int _GetFormIndex (string theFormatString, string theValue)
        {
            // Walks groups shaped "(pattern,…$N)" and returns N for the first pattern that
            // matches; with "(x1,$1)(x2,$2)$3", the value "12" gives 2.
            int index = 0;
            while (index < theFormatString.Length)
            {
                string argument = String.Empty;
                int nextIndex = _Parse (theFormatString, index, ref argument);
                if (argument == String.Empty)
                    break;
                index = nextIndex;

                int comma = argument.IndexOf (',', 0);
                if (comma < 0)
                    return -1;
                string formatString = argument.Substring (0, comma);

                if (_Compare (formatString, theValue))
                {
                    index = argument.IndexOf ('$', comma);
                    if (index >= 0)
                    {
                        return System.Convert.ToInt32 (argument.Substring (index + 1, argument.Length - index - 1));
                    }
                    else
                    {
                        return -1;
                    }
                }
            }

            // With no group matched, a trailing "$N" after the groups is the default, so "7" gives
            // 3 in the example above.
            index = theFormatString.IndexOf ('$', index);
            if (index >= 0)
            {
                return System.Convert.ToInt32 (theFormatString.Substring (index + 1, theFormatString.Length - index - 1));
            }

            return -1;
        }


        protected string _GetForm (string theText, int theIndex)
        {
            int current = 0;
            // Forms are 1-based and each skip passes a comma plus one more character, e.g. a
            // space: in "one, two, three", form 2 starts at index 5 and yields "two".
            for (; theIndex > 1; theIndex--)
            {
                current = theText.IndexOf (',', current) + 2;
            }
            if (current >= 0)
            {
                int next = theText.IndexOf (',', current);
                if (next < 0)
                    next = theText.Length;
                return theText.Substring (current, next - current);
            }
            else
            {
                return String.Empty;
            }
        }
        
        /// <summary>
        /// Includes a trailing space, so a key must have a space after "#digits_format".
        /// </summary>
        public const string TagName = "#digits_format ";


        protected ContextKeyResolver mContext = null;
        /// <summary>
        /// A non-empty mValue selects the fixed-value path in OnContextParam instead of asking
        /// mContext.
        /// </summary>
        protected string mValue = string.Empty;
    }
}
