/// <summary>
/// On Yes, the dialog closes and hands RoomManager.LeaveRoom to Close as its callback.
/// </summary>
public class ExitWaitingRoomConfirmDialog : DialogController
{
	public void YesButtonOnClick ()
	{
		Close (delegate {
			RoomManager.Instance.LeaveRoom (null);
		});
	}
}
