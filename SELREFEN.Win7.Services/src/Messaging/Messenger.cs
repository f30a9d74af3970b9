using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Threading;

using SELREFEN.Win7.Models.Messages;

namespace SELREFEN.Win7.Services.Messaging
{
	///<summary>
	/// Handles the messaging between different parts of the system with strongly typed messages and actions.
	///</summary>
	public class Messenger
	{
		
		#region Fields
		private static readonly Dictionary<Type, List<Object>> Messages;
		#endregion

		#region Constructors

		static Messenger()
		{
			Messages = new Dictionary<Type, List<object>>();
		}

		#endregion

		#region Methods

		public static void Register<T>(Action<T> callback) where T : MessageBase
		{
			// The lists change under the lock, and Send enumerates a copy taken under it.
			lock (Messages)
			{
				if (Messages.ContainsKey(typeof(T)))
				{
					Messages[typeof(T)].Add(callback);
					return;
				}

				var list = new List<Object>();
				list.Add(callback);
				Messages.Add(typeof(T), list);
			}
		}

		public static void UnRegister<T>(Action<T> callback) where T : MessageBase
		{
			// Removal happens at once under the lock, so a Register of the same callback right
			// after UnRegister is kept.
			lock (Messages)
			{
				List<Object> messages;
				if (Messages.TryGetValue(typeof(T), out messages))
				{
					messages.Remove(callback);
					if (messages.Count == 0)
						Messages.Remove(typeof(T));
				}
			}
		}

		public async static void Send<T>(T msg) where T : MessageBase
		{
			await Task.Run(() =>
			   {
				   List<Object> calls;
				   lock (Messages)
				   {
					   if (!Messages.ContainsKey(typeof(T)))
						   return;

					   // The list is looked up by the static T, the key checked just above and the
					   // type its callbacks are cast to, so a message subtype sent through a
					   // base-typed T reaches the base type's handlers.
					   calls = new List<Object>(Messages[typeof(T)]);
				   }
				   foreach (var call in calls)
				   {
					   if (call == null)
						   continue;

					   var callback = (Action<T>)call;
					   // Each callback is posted separately to the UI dispatcher at Send priority.
					   // Senders never wait for handlers.
					   DispatcherHelper.InvokeAsync(() =>
					   {
						   callback(msg);
					   }, DispatcherPriority.Send);
				   }
			   });
		}

		#endregion

	}
}
