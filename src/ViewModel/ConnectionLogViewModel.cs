/*
 * Extends a user log entry with change notification and a command that opens a location lookup
 * page for the entry's address in the default browser. When Message contains a colon, Extract cuts
 * it down before the lookup; otherwise the whole message is used, escaped as a query value.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using Neocron.Pegasus.Data.Dto;
using NeocronSuite.Core.Annotations;
using uneX.Hurricane.Extensions;
using uneX.Hurricane.Xaml;

namespace NeocronSuite.Plugins.AccountManagement.ViewModel {
	public class ConnectionLogViewModel : UserLog, INotifyPropertyChanged {
		
		public event PropertyChangedEventHandler PropertyChanged;
		[Browsable(false)]
		public UiCommand ShowUserLocation { get; set; }

		public ConnectionLogViewModel() {
			ShowUserLocation = new UiCommand();
			ShowUserLocation.OnExecution += ShowUserLocation_OnExecution;
		}

		void ShowUserLocation_OnExecution(object sender, UiCommandEventArgs<object> e) {
			try {
				var ip = Message.Contains(":") ? Message.Extract(string.Empty, ":") : Message;
				Process.Start("http://en.utrace.de/?query=" + Uri.EscapeDataString(ip));
			} catch (Exception) {
			}
		}

		[NotifyPropertyChangedInvocator]
		protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null) {
			var handler = PropertyChanged;
			if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
