/*
 * Exposes a UI Text's string, reading empty and ignoring writes when no Text is assigned.
 */
using UnityEngine;
using UnityEngine.UI;

public class OverlayConsoleEntry : MonoBehaviour {
  [SerializeField]
  private Text TextArea = default(Text);
  
  public string Text {
    get {
      return TextArea ? TextArea.text : string.Empty;
    }
    set {
      if (TextArea) {
        TextArea.text = value;
      }
    }
  }

  private void Awake() {
  }
}
