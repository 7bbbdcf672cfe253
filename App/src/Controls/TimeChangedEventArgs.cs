/*
 * Carries a time change: the new and old DateTime values and the TimePart involved. All three are
 * set once by the constructor and exposed only through getters, so an instance doesn't change
 * after creation.
 */
using System;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Windows.Forms.Design;
using System.Drawing.Design;
using System.Security.Permissions;

namespace App.Controls{
	public class TimeChangedEventArgs{
		private System.DateTime newTime;
		private System.DateTime oldTime;
		private TimePart part;
		public TimeChangedEventArgs(System.DateTime newTime, System.DateTime oldTime, TimePart part){
			this.newTime = newTime;
			this.oldTime = oldTime;
			this.part = part;
		}
		public System.DateTime GetNewTime(){
			return  this.newTime;
		}
		public System.DateTime GetOldTime(){
			return  this.oldTime;
		}
		public TimePart GetPart(){
			return  this.part;
		}
	}
}
