/*
 * Holds the connection's current state object and forwards Get, Post and Put to it, so request
 * behaviour changes with the state. The up and down state objects are built once in the
 * constructor, each given this connection, and are reused. SetState swaps between them and raises
 * notifications. Init must run before any request, because the request methods dispatch to
 * currentState, which is null until then.
 */
using System;
using System.Net;

namespace AgentOutlookAddIn.DataConnection {
	public class DataConnection : IDataConnectionContext, IDataConnection {
		readonly Action onConnectionStateUp;

		DataConnectionState currentState;

		public event EventHandler ConnectionStateUp;
		public event EventHandler ConnectionStateDown;

		public ConnectionInfoApi TheConnectionInfoApi { get; set; }// need for filling ConnectionInfo
		public ConnectionInfo TheConnectionInfo { get; set; }
		public WebProxy Proxy { get; set; }
		readonly DataConnectionStateUp _upState;
		public DataConnectionState UpState { get { return _upState; } }
		readonly DataConnectionStateDown downState;
		public DataConnectionState DownState { get { return downState; } }

		public DataConnection
			(
			ConnectionInfoApi _connectionInfoApi,
			WebProxy _proxy,
			Action OnConnectionStateUp
			) {
			onConnectionStateUp = OnConnectionStateUp;
			Proxy = _proxy;
			TheConnectionInfoApi = _connectionInfoApi;
			_upState = new DataConnectionStateUp(this);
			downState = new DataConnectionStateDown(this);
		}

		public void Init() {
			SetState(downState);
		}

		public bool IsUp() {
			return currentState is DataConnectionStateUp;
		}

		public void SetState(DataConnectionState newState) {
			// Comparing by runtime type makes a repeated switch to the same kind of state a no-op,
			// so Init does not run again and no notification is raised.
			if(currentState != null && newState.GetType() == currentState.GetType()) {
				return;
			}
			currentState = newState;
			currentState.Init();
			NotifyNewState(newState);
		}

		private void NotifyNewState(DataConnectionState newState) {
			// On going up, the constructor callback runs before ConnectionStateUp subscribers.
			if(newState is DataConnectionStateUp) {
				if(onConnectionStateUp != null) {
					onConnectionStateUp();
				}
				if(ConnectionStateUp != null) {
					ConnectionStateUp(this, new EventArgs());
				}
			}
			if(newState is DataConnectionStateDown && ConnectionStateDown != null) {
				ConnectionStateDown(this, new EventArgs());
			}
		}

		public string Get(string uri) {
			return currentState.Get(uri);
		}

		public string Post(string uri, string content) {
			return currentState.Post(uri, content);
		}

		public string Put(string uri, string content) {
			return currentState.Put(uri, content);
		}
	}
}
