using System.Collections.Generic;

namespace WELTETIX.Misc.Util
{
	/// <summary>
	/// Names of the event types receivers register for.
	/// </summary>
	public static class EventType
	{
		public const string CmdExecute = "CmdExecute";
	}

	public enum PoolEventResult
	{
		NotHandled = 0,
		Yes,
		EventOK = Yes
	}

	public interface IPoolEvent
	{
		string ID { get; }
		/// <summary>
		/// True when the sender only asks whether the event would be handled.
		/// </summary>
		bool Check { get; }
		PoolEventResult Result { get; set; }
		object Value { get; }
		object Sender { get; }
	}

	public interface IPoolEventReceiver
	{
		void HandleEvent(string eventType, IPoolEvent anEvent);
	}

	/// <summary>
	/// Delivers events to the receivers registered for their type, in the order of registration and
	/// on the sender's thread, until one of them handles it.
	/// </summary>
	public class EventPool
	{
		public static EventPool Global
		{
			get { return s_Global; }
		}

		public void Register(string eventType, IPoolEventReceiver receiver)
		{
			lock (m_Receivers)
			{
				List<IPoolEventReceiver> list;
				if (!m_Receivers.TryGetValue(eventType, out list))
					m_Receivers[eventType] = list = new List<IPoolEventReceiver>();
				if (!list.Contains(receiver))
					list.Add(receiver);
			}
		}

		/// <summary>
		/// Safe from any thread, also for a receiver that is not registered.
		/// </summary>
		public void Unregister(string eventType, IPoolEventReceiver receiver)
		{
			lock (m_Receivers)
			{
				List<IPoolEventReceiver> list;
				if (m_Receivers.TryGetValue(eventType, out list))
					list.Remove(receiver);
			}
		}

		public void Send(string eventType, IPoolEvent anEvent)
		{
			IPoolEventReceiver[] receivers;
			lock (m_Receivers)
			{
				List<IPoolEventReceiver> list;
				if (!m_Receivers.TryGetValue(eventType, out list))
					return;
				receivers = list.ToArray();
			}
			foreach (IPoolEventReceiver r in receivers)
			{
				r.HandleEvent(eventType, anEvent);
				if (anEvent.Result != PoolEventResult.NotHandled)
					return;
			}
		}

		public static PoolEventResult SendCmd(object sender, string id)
		{
			return SendCmd(sender, id, null);
		}

		public static PoolEventResult SendCmd(object sender, string id, object value)
		{
			PoolEvent e = new PoolEvent(id, value, sender);
			s_Global.Send(EventType.CmdExecute, e);
			return e.Result;
		}

		private class PoolEvent : IPoolEvent
		{
			public PoolEvent(string id, object value, object sender)
			{
				m_ID = id;
				m_Value = value;
				m_Sender = sender;
			}

			public string ID { get { return m_ID; } }
			public bool Check { get { return false; } }
			public PoolEventResult Result { get { return m_Result; } set { m_Result = value; } }
			public object Value { get { return m_Value; } }
			public object Sender { get { return m_Sender; } }

			private readonly string m_ID;
			private readonly object m_Value;
			private readonly object m_Sender;
			private PoolEventResult m_Result;
		}

		private static readonly EventPool s_Global = new EventPool();

		private readonly Dictionary<string, List<IPoolEventReceiver>> m_Receivers = new Dictionary<string, List<IPoolEventReceiver>>();
	}
}
