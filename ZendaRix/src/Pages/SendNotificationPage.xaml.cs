namespace ZendaRix.Pages
{
    using System;
    using ZendaRix.Object.Notifications;
    using Xamarin.Forms;
    using Xamarin.Forms.PlatformConfiguration;
    using Xamarin.Forms.Xaml;

    /// <summary>
    ///     Send notification page.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SendNotificationPage : ContentPage
    {
        /// <summary>
        ///     Initializes a new instance of the SendNotificationPage class.
        /// </summary>
        public SendNotificationPage()
        {
            this.InitializeComponent();
        }

        /// <summary>
        ///     Method to send a notification
        /// </summary>
        private async void OnSendNotificationButtonClicked(object sender, EventArgs e)
        {
            // An entry that was typed in and then cleared holds an empty string, which is missing
            // too.
            if (string.IsNullOrEmpty(this.editTitle.Text) || string.IsNullOrEmpty(this.editContent.Text))
            {
                await DisplayAlert("Erreur de saisie", "Champ(s) Manquant(s)", "Ok");
                return;
            }
            else
            {
                // A new GUID is generated on each click, so every send gets its own notification
                // id. The "all" target addresses every app user.
                try
                {
                    await NotificationManager.SendTemplateNotificationAsync(Guid.NewGuid().ToString(), this.editTitle.Text, this.editContent.Text, "all");
                }
                catch (Exception e2)
                {
                    await DisplayAlert("Erreur SendTemplateNotificationAsync", e2.Message, "Ok");
                }
            }
        }
    }
}
