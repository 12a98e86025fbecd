/*
 * Base for the per-command network response handlers. Subclasses register success and fail
 * callbacks keyed by subcommand in their constructors, and the dispatcher calls handle or
 * handleFail with the response name already split into command and subcommand. Before the fail
 * callback runs, fail handling reads the message and code from the response's error model.
 * Separately, any owner object can attach parameterless update callbacks to a subcommand, and the
 * dispatcher fires them through notyfyUpdateHandlers after each response. The error helpers turn a
 * response or an error code into a message form, and the static GetErrorCode works without an
 * instance.
 */
using Network;
using System;
using System.Collections.Generic;
using Gui;

namespace Logic
{
	public abstract class AbstractHandler
	{
		public delegate void handlerDelegate(NetworkEventResponse evt);
		/// <summary>
		/// Receives the message and code read from the response's error model; when that model is
		/// absent they are an empty string and SUCCESS.
		/// </summary>
		public delegate void failHandlerDelegate(NetworkEventResponse evt, string msg, eErrors code);
		
		public delegate void updateDelegate();
		
		protected NetworkClient _client;
		/// <summary>
		/// Created on first registration, so a handler that registers nothing keeps these null and
		/// every lookup returns null.
		/// </summary>
		private Dictionary<string, handlerDelegate> _successHandlers;
		private Dictionary<string, failHandlerDelegate> _failHandlers;

		/// <summary>
		/// Maps subcommand to owner to callback, so each owner holds at most one callback per
		/// subcommand.
		/// </summary>
		private Dictionary<string, Dictionary<object, updateDelegate>> _subcommandsUpdates;
		
		public AbstractHandler(NetworkClient client)
		{
			this._client = client;
		}
		
		/// <summary>
		/// Returns true only when a success handler is registered for subCmd and has run; a null
		/// response or a missing handler returns false without calling anything.
		/// </summary>
		public virtual bool handle(string cmd, string subCmd, NetworkEventResponse evt)
		{
			if (evt == null)
			{
				return false;
			}
			if (Log.IsActive)
				Log.d("Handle SUCCESS: command {0}, subCommand {1}", cmd, subCmd);
			handlerDelegate handler = _getHandler (subCmd);
			if (handler != null)
			{
				handler(evt);
				return true;
			}
			if (Log.IsActive)
				Log.w("Handler not set for: command {0}, subCommand {1}", cmd, subCmd);
			return false;
		}

		public virtual bool handleFail(string cmd, string subCmd, NetworkEventResponse evt)
		{
			if (evt == null)
			{
				return false;
			}
			string msg = string.Empty;
			// Stays SUCCESS if the response carries no error model, so a fail callback can receive
			// SUCCESS.
			eErrors code = eErrors.SUCCESS;
			var responseModel = evt.GetModel<Logic.ProtocolModels.ErrorResponseProtocolModel> ();
			if(responseModel != null)
			{
				msg = responseModel.message;
				code = (eErrors) responseModel.errorCode;
			}

			// For cmd "shop" and subCmd "buy" this logs "shop.buy.fail", and for an empty subCmd
			// just "shop.fail".
			Log.e("Handle FAIL: command {0}.fail, code: {1}, message: {2}", cmd + (string.IsNullOrEmpty(subCmd) ? string.Empty : "." + subCmd), code, msg);
			failHandlerDelegate handler = _getFailHandler (subCmd);
			if (handler != null)
			{
				handler(evt, msg, code);
				return true;
			}
			return false;
		}

		public eErrors getErrorCode(NetworkEventResponse evt, eErrors defaultError = eErrors.UNKNOWN)
		{
			return GetErrorCode (evt, defaultError);
		}

		/// <summary>
		/// Falls back to defaultError when the response is null or has no error model; a present
		/// model's code is cast as it is, even when eErrors does not define it.
		/// </summary>
		public static eErrors GetErrorCode(NetworkEventResponse evt, eErrors defaultError)
		{
			if (evt == null) 
			{
				return defaultError;
			}

			var responseModel = evt.GetModel<Logic.ProtocolModels.ErrorResponseProtocolModel> ();
			var code = (eErrors)(responseModel != null ? responseModel.errorCode : (int)defaultError);
			
			return code;
		}
		
		public Gui.MessageForm showError(NetworkEventResponse evt)
		{
			return showError (evt, false);
		}

		public Gui.MessageForm showError(NetworkEventResponse evt, bool warning)
		{
			if (evt == null)
			{
				return null;
			}
			var responseModel = evt.GetModel<Logic.ProtocolModels.ErrorResponseProtocolModel> ();
			if (responseModel == null)
			{
				// Error! Sever return's false result but without error code!
				return null;
			}
			var code = (eErrors)responseModel.errorCode;
			// An undefined code that comes with a server message shows that text as is; an
			// undefined code without a message falls through to the code lookup below.
			var defined = Enum.IsDefined(typeof(eErrors), code);
			if (defined == false && !string.IsNullOrEmpty(responseModel.message))
			{
				return warning ? Gui.MessageForm.Warning().setMessagePlainText(responseModel.message) :  
							Gui.MessageForm.Error().setMessagePlainText(responseModel.message);
			}

			// The single warning flag selects both the warning title and the warning header.
			return showError (code, warning, warning);
		}
		
		public Gui.MessageForm showError(eErrors error) { return showError (error, false); }
		/// <summary>
		/// Keeps the error title and lets only the header switch to the warning style.
		/// </summary>
		public Gui.MessageForm showError(eErrors error, bool warningHeader) { return showError(error, false, warningHeader); }
		public Gui.MessageForm showError(eErrors error, bool warningTitle, bool warningHeader)
		{
			return Gui.MessageForm.ErrorByCode(error, warningTitle ? "WARNING_TITLE" : "ERROR_TITLE", warningHeader);
		}

		
		//--------- REGISTRATORS
		
		protected void _registerHandler(string subCmd, handlerDelegate handler)
		{
			// A null handler, or a subCmd that is already present, is logged and ignored, so the
			// first registration for a subcommand wins.
			if (handler == null)
			{
				Log.e ("{0} handler must be not null", subCmd);
				return;
			}
			if (_successHandlers == null)
			{
				_successHandlers = new Dictionary<string, handlerDelegate>();
			}
			if (_successHandlers.ContainsKey(subCmd))
			{
				Log.e ("{0} handler already exist", subCmd);
				return;
			}
			_successHandlers.Add (subCmd, handler);
		}
		
		/// <summary>
		/// Same rules as _registerHandler, applied to the separate fail table.
		/// </summary>
		protected void _registerFailHandler(string subCmd, failHandlerDelegate handler)
		{
			if (handler == null)
			{
				Log.e ("{0} fail handler must be not null", subCmd);
				return;
			}
			if (_failHandlers == null)
			{
				_failHandlers = new Dictionary<string, failHandlerDelegate>();
			}
			if (_failHandlers.ContainsKey(subCmd))
			{
				Log.e ("{0} fail handler already exist", subCmd);
				return;
			}
			_failHandlers.Add (subCmd, handler);
		}
		
		/// <summary>
		/// Returns false for a null owner or handler, or when this owner already has a callback for
		/// subCmd, so a callback must be unregistered before it can be replaced.
		/// </summary>
		public bool registerSubcommandUpdateHandler(string subCmd, object owner, updateDelegate handler)
		{
			if (owner == null || handler == null)
			{
				Log.e ("{0} owner or update handler must be not null", subCmd);
				return false;
			}
			if (_subcommandsUpdates == null)
			{
				_subcommandsUpdates = new Dictionary<string, Dictionary<object, updateDelegate>>();
			}
			Dictionary<object, updateDelegate> subCmdUpdateHandlers = null;
			// Creates the table for this subcommand on first use.
			if (!_subcommandsUpdates.TryGetValue(subCmd, out subCmdUpdateHandlers) || subCmdUpdateHandlers == null)
			{
				subCmdUpdateHandlers = new Dictionary<object, updateDelegate>();
				_subcommandsUpdates.Add(subCmd, subCmdUpdateHandlers);
			}
			if (subCmdUpdateHandlers.ContainsKey(owner))
			{
				Log.e ("{0} update handler for {1} already exist", subCmd, owner);
				return false;
			}
			subCmdUpdateHandlers.Add (owner, handler);
			return true;
		}
		
		private Dictionary<object, updateDelegate> _getSubCommandUpdateHandlers(string subCmd)
		{
			if (_subcommandsUpdates == null)
			{
				return null;
			}
			Dictionary<object, updateDelegate> subCmdUpdateHandlers = null;
			_subcommandsUpdates.TryGetValue(subCmd, out subCmdUpdateHandlers);
			return subCmdUpdateHandlers;
		}
		
		/// <summary>
		/// Removes the owner from every subcommand table; emptied tables stay in place.
		/// </summary>
		public void unregisterSubcommandUpdates(object owner)
		{
			if (owner == null || _subcommandsUpdates == null)
			{
				return;
			}
			foreach(var subcommandsHandlersKeyValue in _subcommandsUpdates)
			{
				subcommandsHandlersKeyValue.Value.Remove(owner);
			}
		}
		
		/// <summary>
		/// Drops the update callbacks of every owner; the next registration rebuilds the tables.
		/// </summary>
		public void clearSubcommandUpdates()
		{
			_subcommandsUpdates = null;
		}
		//--------- GETTERS
		
		private handlerDelegate _getHandler(string subCmd)
		{
			// TryGetValue leaves result null when the key is missing, so both a missing table and
			// an unknown subcommand yield null.
			handlerDelegate result = null;
			if (_successHandlers != null && 
				_successHandlers.TryGetValue(subCmd, out result) &&
				result == null)
			{
				return null;
			}
			return result;
		}
		
		private failHandlerDelegate _getFailHandler(string subCmd)
		{
			failHandlerDelegate result = null;
			if (_failHandlers != null &&
				_failHandlers.TryGetValue(subCmd, out result) &&
				result == null)
			{
				return null;
			}
			return result;
		}
		
		/// <summary>
		/// Runs the callback of every owner registered for subCmd, including the empty subcommand
		/// used by responses without one; does nothing when none are registered.
		/// </summary>
		public void notyfyUpdateHandlers(string subCmd)
		{
			var mSubcommandsHandlers = _getSubCommandUpdateHandlers(subCmd);
			if (mSubcommandsHandlers != null)
			{
				foreach(var handlerKeyValue in mSubcommandsHandlers)
				{
					if (handlerKeyValue.Value != null)
					{
						handlerKeyValue.Value();
					}
				}
			}
		}
	}
}
