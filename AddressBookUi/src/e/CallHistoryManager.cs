using System;
using System.Collections;
using Softphone.CallsHistoryServices;

namespace e
{
	/// <summary>
	/// The calls of this session. The events pass the call as the sender.
	/// </summary>
	public class CallHistoryManager
	{
		private ArrayList items = new ArrayList();

		public event EventHandler EvtNewCallHistory;
		public event EventHandler EvtCallHistoryRemove;

		public ICollection Items
		{
			get { return ArrayList.ReadOnly(items); }
		}

		public void Add(CallDetail callDetail)
		{
			lock (items)
				items.Add(callDetail);
			if (EvtNewCallHistory != null)
				EvtNewCallHistory(callDetail, EventArgs.Empty);
		}

		public void Remove(CallDetail callDetail)
		{
			lock (items)
				items.Remove(callDetail);
			if (EvtCallHistoryRemove != null)
				EvtCallHistoryRemove(callDetail, EventArgs.Empty);
		}
	}
}
