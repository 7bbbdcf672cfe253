using System;

namespace Softphone.CallsHistoryServices
{
	/// <summary>
	/// One call of the call history. StartTime and Duration are ticks.
	/// </summary>
	public class CallDetail
	{
		private CallType type;
		private long startTime;
		private long duration;
		private string callerId;
		private string calledId;
		private bool established;

		public CallDetail(CallType type, long startTime, long duration, string callerId, string calledId, bool established)
		{
			this.type = type;
			this.startTime = startTime;
			this.duration = duration;
			this.callerId = callerId;
			this.calledId = calledId;
			this.established = established;
		}

		public CallType Type { get { return type; } }
		public long StartTime { get { return startTime; } }
		public long Duration { get { return duration; } }
		public string CallerId { get { return callerId; } }
		public string CalledId { get { return calledId; } }
		public bool Established { get { return established; } }

		/// <summary>
		/// The text of the call's row in the list.
		/// </summary>
		public override string ToString()
		{
			return (type == CallType.In ? callerId : calledId) + "  " + new DateTime(startTime).ToString("MM/dd HH:mm");
		}
	}
}
