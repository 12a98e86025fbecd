/*
 * Wraps one public integer code, set by the constructor.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Chat {
    public class ChatEventErrorData {
        public int code;

        public ChatEventErrorData(int code) {
            this.code = code;
        }
    }
}
