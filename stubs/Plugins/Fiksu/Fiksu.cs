// Stand-in of the Fiksu plug-in: install and purchase attribution. Calls are taken and dropped.
public static class Fiksu
{
	public static void UploadRegistrationEvent()
	{
	}

	public static void UploadPurchaseEvent(string username, float price, string currency)
	{
	}
}
