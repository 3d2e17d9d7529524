/*
 * Platform popups: a two-button alert whose result is Yes, No or None, and date or date-time
 * pickers that can block future dates.
 */
using System;
using System.Threading.Tasks;

namespace AlsaNix.Core.Services.Popup
{
	public interface IPopupService
	{
		Task<AlertResult> Alert(string title, string message, string yesButton, string noButton);
		Task<DateTime> PickDate(DateTime? initialDate, bool disableFuture = false);
		Task<DateTime> PickDateTime(DateTime? initialDate, bool disableFuture = false);
	}

	public enum AlertResult
	{
		Yes,
		No,
		None
	}
}
