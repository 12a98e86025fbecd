/*
 * Wraps a raw network payload, with an optional command name and an internal-notification flag,
 * and converts it into a typed model when asked. GetModel uses the JSON binder for LitJson data
 * and the model factory for anything else. When conversion fails it logs the runtime types found
 * in the payload.
 */
using System.Collections.Generic;
using proto.protobuf.util;
using UnityEngine;

namespace Logic{
    public class NetworkEventResponse {
        public string cmd;
        public object rawDataObj;
        /// <summary>
        /// Set only through the (data, bool) constructor; the other constructors leave it false.
        /// </summary>
        public bool isInternalNotification;

        public NetworkEventResponse(object data) {
            rawDataObj = data;
        }

        /// <summary>
        /// Chains to the single-argument constructor, so rawDataObj is assigned before cmd.
        /// </summary>
        public NetworkEventResponse(string cmd, object data) : this(data) {
            this.cmd = cmd;
        }

        public NetworkEventResponse(object data, bool isInternalNotification): this(data) {
            this.isInternalNotification = isInternalNotification;
        }

        /// <summary>
        /// Convenience method to extract a model from a response
        /// </summary>
        public T GetModel<T>() where T:class, new() {
            // Logs conversion problems by default.
            return this.GetModel<T>(true);
        }
        
        /// <summary>
        /// Returns null, without throwing, when the payload is missing or cannot be converted;
        /// showError only decides whether the failure is logged.
        /// </summary>
        public T GetModel<T>(bool showError) where T:class, new()
        {
            T m = default(T);
            if (rawDataObj == null) {
                if (showError) {
                    Log.e("Raw data is NULL");
                }
                return null;
            }

            if (rawDataObj is LitJson.JsonData) {
                m = PropertyBinder.readDataModel_Json<T>(rawDataObj as LitJson.JsonData);
            } else {
                m = ModelFactory.GetModel<T>(rawDataObj);
            }

            if (m == null && showError) {
                Log.e("Can't convert raw data to protocol type {0}", typeof(T));

                // The type dump is skipped for JSON data. A List<object> is reported one element
                // per line and null elements appear as "NULL", so a list holding an int and a null
                // logs "System.Int32\nNULL\n".
                if (!(rawDataObj is LitJson.JsonData)) {
                    string types = string.Empty;
                    if (rawDataObj is List<object>) {
                        var list = rawDataObj as List<object>;
                        foreach (var item in list) {
                            if (item != null) {
                                types += item.GetType().ToString() + "\n";
                            } else {
                                types += "NULL\n";
                            }
                        }

                    } else {
                        types = rawDataObj.GetType().ToString() + "\n";
                    } 

                    // An empty list produces an empty string, so no second error line is written
                    // for it.
                    if (!string.IsNullOrEmpty(types)) {
                        Log.e("Raw data contains data types:\n{0}", types);
                    }
                }
            }

            return m;
        }
    }
}
