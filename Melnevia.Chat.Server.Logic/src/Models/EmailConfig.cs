namespace Melnevia.Chat.Server.Logic.Models
{
    /// <summary>
    /// Holds the settings needed to send mail through an SMTP host.
    /// </summary>
    public class EmailConfig
    {
		//For Gmail account, you need to create an app password first from the Google Account. 
		//You need to enable 2 step verification for this. 
		//App password allows less secured app to access your gmail account.
        public string Password { get; set; }//such as "mypassword" 
        public string Host { get; set; }

        public string From { get; set; }

        public string User { get; set; }

    }
}
