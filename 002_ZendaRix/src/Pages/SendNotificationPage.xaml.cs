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
            // Only null is rejected. An entry that was typed in and then cleared holds an empty
            // string, which passes this check and is sent.
            if (this.editTitle.Text == null || this.editContent.Text == null)
            {
                await DisplayAlert("Erreur de saisie", "Champ(s) Manquant(s)", "Ok");
                return;
            }
            else
            {
                // A new GUID is generated on each click, so every send gets its own notification
                // id. The "all" target addresses every app user.
                NotificationManager.SendTemplateNotificationAsync(Guid.NewGuid().ToString(), this.editTitle.Text, this.editContent.Text, "all");
            }
        }
    }
}
