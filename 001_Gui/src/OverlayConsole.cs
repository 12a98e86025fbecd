/*
 * Runs an in-game text console: each submitted line is parsed, stored in a short history and
 * executed, and its output is printed into a ring of character cells. The ring has BackLineCount
 * lines of LineLength columns, with the newest line at the cursor. The view shows ViewLineCount
 * lines shifted back by ViewOffset. Key handling runs only while the console object is selected,
 * and every change sets IsInvalid for a single redraw in LateUpdate.
 */
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


public sealed class OverlayConsole : Console,
  IUpdateSelectedHandler, ISelectHandler, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler {
  private sealed class TextBuffer {
    public readonly int LineCount;
    public readonly int LineLength;

    private RingBuffer<char> Buffer;

    public char Whitespace = ' ';

    public TextBuffer(int LineCount, int LineLength) {
      var capacity = LineCount * LineLength;
      Buffer = new RingBuffer<char>(capacity);
      this.LineCount  = LineCount;
      this.LineLength = LineLength;
    }

    public bool IsNewLine {
      get { return CursorColumn == 0; }
    }

    public char Read(int Line, int Column) {
      return Buffer.Read(Line*LineLength - CursorColumn + Column);
    }

    public void NewLine() {
      // Moves to column 0 of the next line, a full line even from column 0, then blanks it so old
      // ring contents do not show.
      Buffer.Seek(LineLength - CursorColumn);

      ClearLine();
    }

    public void Write(char c) {
      if (c == '\n' || c == '\r') {
        NewLine();
      } else {
        char n;
        if (char.IsSeparator(c)) {
          n = ' ';
        } else if (!char.IsControl(c)) {
          n = c;
        } else {
          // Print a placeholder for control characters
          n = '\x2666';
          Log.e("Unexpected character '{0}' ({1})",
            c, char.GetUnicodeCategory(c));
        }

        Buffer.Write(n);

        // A wrap to column 0 means a full line was just written, so the new line is blanked before
        // characters land on it.
        if (CursorColumn == 0) {
          ClearLine();
        }
      }
    }

    public void Clear() {
      Buffer.Clear(Whitespace);
    }

    /// <summary>
    /// Writing LineLength cells and then seeking back by the same amount leaves the cursor at the
    /// start of its line.
    /// </summary>
    public void ClearLine() {
      Buffer.Seek(-CursorColumn);
      for (int i = 0; i < LineLength; ++i) {
        Buffer.Write(Whitespace);
      }

      Buffer.Seek(-LineLength);
    }

    private int CursorLine {
      get { return Buffer.Cursor / LineLength; }
    }

    private int CursorColumn {
      get { return Buffer.Cursor % LineLength; }
    }
  }

  private sealed class History {
    private RingBuffer<string> Buffer;
    private int Capacity;
    private int UtilizedCapacity;
    private int Cursor;

    public History(int Capacity) {
      Buffer     = new RingBuffer<string>(Capacity);
      this.Capacity = Capacity;
    }

    /// <summary>
    /// Cursor counts steps back from the newest entry and stops at UtilizedCapacity. For example,
    /// with a, b and c added, GetPrev returns c, then b, then a, then a again.
    /// </summary>
    public string GetPrev() {
      string r;
      if (UtilizedCapacity == 0) {
        r = string.Empty;
      } else {
        if (Cursor < UtilizedCapacity) {
          ++Cursor;
        }
        r = Buffer.Read(-Cursor);
      }

      return r;
    }

    public string GetNext() {
      string r;
      // Cursor 1 is the newest entry; stepping below it resets to 0 and returns an empty string.
      if (Cursor > 1) {
        --Cursor;
        r = Buffer.Read(-Cursor);
      } else {
        Cursor = 0;
        r = string.Empty;
      }

      return r;
    }

    /// <summary>
    /// Empty lines and a repeat of the newest entry are not stored, but browsing still restarts
    /// from the newest.
    /// </summary>
    public void Add(string Entry) {
      Cursor = 0;

      if (!string.IsNullOrEmpty(Entry)) {
        var last = Buffer.Read(-1);
        if (Entry != last) {
          Buffer.Write(Entry);
          if (UtilizedCapacity < Capacity) {
            ++UtilizedCapacity;
          }
        }
      }
    }
  }

  [SerializeField]
  private Text TextView = default(Text);

  [SerializeField]
  private int LineLength = 16;

  [SerializeField]
  private int BackLineCount = 8;

  [SerializeField]
  private int ViewLineCount = 8;

  [SerializeField]
  private int HistoryCapacity = 8;

  [SerializeField]
  private InputField CommandField = default(InputField);

  private TextBuffer BackBuffer;
  private StringBuilder ViewBuilder;
  /// <summary>
  /// Lines scrolled back from the newest; at 0 the cursor line is at the bottom of the view.
  /// </summary>
  private int ViewOffset;
  private History CommandHistory;
  /// <summary>
  /// Actions run on key release, and only after the press was seen while the console was selected.
  /// </summary>
  private bool WasEnterPressed;
  private bool WasUpPressed;
  private bool WasDownPressed;

  private bool IsInvalid;

  void ISelectHandler.OnSelect(BaseEventData EventData) {
    EventData.Use();
  }

  void IUpdateSelectedHandler.OnUpdateSelected(BaseEventData EventData) {
    if (Input.GetKeyDown(KeyCode.Return)) {
      WasEnterPressed = true;
    } else if (WasEnterPressed && Input.GetKeyUp(KeyCode.Return)) {
      WasEnterPressed = false;
      // Select the command field again to resume buffer input
      Select(CommandField);
    } else if (Input.GetKeyDown(KeyCode.UpArrow)) {
      WasUpPressed = true;
    } else if (WasUpPressed && Input.GetKeyUp(KeyCode.UpArrow)) {
      WasUpPressed = false;
      if (Input.GetKey(KeyCode.LeftControl)) {
        // Scroll up a quarter page
        ViewOffset += ViewLineCount/4;
        // With the default 8 back lines and 8 view lines, the limit is 0; a quarter page of 8 view
        // lines is 2.
        ViewOffset = Mathf.Min(ViewOffset, BackLineCount - ViewLineCount);
        IsInvalid = true;
      } else {
        // Get previous entry
        CommandField.text = CommandHistory.GetPrev();
      }
    } else if (Input.GetKeyDown(KeyCode.DownArrow)) {
      WasDownPressed = true;
    } else if (WasDownPressed && Input.GetKeyUp(KeyCode.DownArrow)) {
      WasDownPressed = false;
      if (Input.GetKey(KeyCode.LeftControl)) {
        // Scroll down a quarter page
        ViewOffset -= ViewLineCount/4;
        ViewOffset = Mathf.Max(0, ViewOffset);
        IsInvalid = true;
      } else {
        // Get next entry
        CommandField.text = CommandHistory.GetNext();
      }
    }
  }

  void IPointerDownHandler.OnPointerDown(PointerEventData EventData) {
    EventData.Use();

    if (!IsSelected(this)) {
      Select(this);
    }
  }

  void IPointerUpHandler.OnPointerUp(PointerEventData EventData) {
    EventData.Use();

    // On handheld devices, tapping the console hands focus to the command field.
    if (IsSelected(this) && SystemInfo.deviceType == DeviceType.Handheld) {
      Select(CommandField);
    }
  }

  void IPointerClickHandler.OnPointerClick(PointerEventData EventData) {
    EventData.Use();
  }

  private void Awake() {
    BackBuffer     = new TextBuffer(BackLineCount, LineLength);
    ViewBuilder    = new StringBuilder(ViewLineCount * LineLength + 1);
    CommandHistory = new History(HistoryCapacity);

    IsInvalid = true;
  }

  private void Start() {
    BackBuffer.Clear();

    if (CommandField) {
      CommandField.onEndEdit.AddListener(OnCommandFieldEdit);
    }

    Select(this);
  }

  private void LateUpdate() {
    if (IsInvalid) {
      UpdateTextView();
      IsInvalid = false;
    }
  }

  private void OnCommandFieldEdit(string CommandLine) {
    if (CommandField) {
      // onEndEdit also fires when editing is cancelled; a cancelled line is neither stored nor
      // run.
      if (!CommandField.wasCanceled) {
        string CommandName, Arguments;
        if (!ExtractWord(CommandLine, out CommandName, out Arguments)) {
          Log.e("Failed to parse command line");
        } else {
          // The line enters the history before it runs, so a failing command can still be
          // recalled.
          CommandHistory.Add(CommandLine);

          if (ExecuteCommand(CommandName, Arguments, this.PrintToBuffer)) {
            // If all goes well, clear the command field
            CommandField.text = string.Empty;

            // Refresh the command buffer view
            ViewOffset = 0;
            IsInvalid  = true;
          }
        }
      }

      Select(this);
    }
  }

  private void PrintToBuffer(string Text) {
    // Each print starts on a fresh line, and longer text wraps every LineLength characters.
    BackBuffer.NewLine();

    for (int i = 0; i < Text.Length; ++i) {
      BackBuffer.Write(Text[i]);
    }

    IsInvalid = true;
  }

  private void UpdateTextView() {
    if (TextView) {
      ViewBuilder.Length = 0;
      // Reads lines from 1 - ViewLineCount - ViewOffset up to -ViewOffset; with 8 view lines and
      // offset 0, that is -7 through 0, oldest first.
      for (int Line = 1 - ViewLineCount - ViewOffset;
          Line < 1 - ViewOffset;
          ++Line) {
        for (int Column = 0; Column < LineLength; ++Column) {
          ViewBuilder.Append(BackBuffer.Read(Line, Column));
        }
        ViewBuilder.Append('\n');
      }
      ViewBuilder.Length -= 1;

      TextView.text = ViewBuilder.ToString();
    }
  }

  private static bool IsSelected(Component c) {
    return EventSystem.current.currentSelectedGameObject == c.gameObject;
  }

  private static void Select(Component c) {
    // Skips the call while the EventSystem is in the middle of a selection change.
    if (!EventSystem.current.alreadySelecting) {
      EventSystem.current.SetSelectedGameObject(c.gameObject);
    }
  }
}
