/*
 * Toggles the "Affichage URL" flag held in MainPage.DisplayUrlActivated, mirrors it on the button
 * label and saves it through FileManager, and hands the text typed in entryData to the platform
 * IOpenApp service to open another application.
 */
using System;
using System.IO;
using ZendaRix.Object.File;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZendaRix.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class DevMenuPage : ContentPage
	{

		private bool stateButton; //false => Désactivé, true => Activé

		public DevMenuPage ()
		{
			NavigationPage.SetHasBackButton(this, false);

			InitializeComponent ();

			// Must run after InitializeComponent, because it writes to buttonActiveDisplayUrl,
			// which the XAML creates.
			UpdateStateButton();

		}


		//"Affichage URL" button clicked event
		private void OnDisplayUrlButtonClicked(object sender, EventArgs e)
		{
			//Change the value of stateButton
			MainPage.DisplayUrlActivated = !MainPage.DisplayUrlActivated;

			//Update the button state
			UpdateStateButton();

			//Update the state file with the new value

			FileManager.WriteStringWithFileName(ZendaRix.Object.File.FileList.DisplayUrl, MainPage.DisplayUrlActivated ? "true" : "null");

		}

		//"Ouvrir une autre application" button clicked event
		private void OnOpenOtherAppButtonClicked(object sender, EventArgs e)
		{
			// Only a null Text raises the alert; an empty string still reaches OpenExternalApp.
			if (entryData.Text != null)
			{
				//Open the application gived in the Entry
				DependencyService.Get<ZendaRix.Object.OtherApp.IOpenApp>().OpenExternalApp(entryData.Text);
			}
			else
			{
				DisplayAlert("Erreur de saisie", "Champ(s) Manquant(s)", "Ok");
			}
		}

		//Method to Update the "Affichage URL" button state
		private void UpdateStateButton()
		{
			// The label follows the static MainPage flag rather than stateButton, so each new page
			// instance starts from the current value.
			if (MainPage.DisplayUrlActivated)
			{
				//Activated

				stateButton = true;
				buttonActiveDisplayUrl.Text = "Activé";
			}
			else
			{
				//Desactivated

				stateButton = false;
				buttonActiveDisplayUrl.Text = "Désactivé";
			}
		}

        
    }
}
