/*
 * Fills the about window from code with the application name, version, assembly file time and
 * update check result. Each item is a bold label followed by a coloured value, and the window ends
 * with a closing message. Hyperlinks open in the default browser.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace Network
{ 
	public partial class WindowApropos : Window
	{
		public WindowApropos()
		{
			InitializeComponent();

			TextBlockNom.Text = Assembly.GetExecutingAssembly().GetName().Name;

			// Clearing first removes any inlines already defined in the markup, so only the label
			// and value added below remain.
			TextBlockVersion.Inlines.Clear();

			TextBlockVersion.Inlines.Add(new Run("Version : ")
            {
				Foreground = Brushes.SteelBlue,
				FontWeight = FontWeights.Bold
			});
			TextBlockVersion.Inlines.Add(ClassUpdate.Version);

            TextBlockDateCreation.Inlines.Clear();
			TextBlockDateCreation.Inlines.Add(new Run("Date de création : ")
			{
				FontWeight = FontWeights.Bold
			});
			TextBlockDateCreation.Inlines.Add(new Run("20 février 2026")
			{
				Foreground = Brushes.MediumVioletRed
			});


			// The creation time of the assembly file serves as the last-modified date. The pattern
			// d MMMM yyyy shows the day without a leading zero, the full month name in the current
			// culture and a four-digit year.
			DateTime buildTime = File.GetCreationTime(Assembly.GetExecutingAssembly().Location);

			TextBlockDateUpdate.Inlines.Clear();
			TextBlockDateUpdate.Inlines.Add(new Run("Date de la dernière modification : ")
			{
				FontWeight = FontWeights.Bold
			});
			TextBlockDateUpdate.Inlines.Add(new Run(buildTime.ToString("d MMMM yyyy"))
			{
				Foreground = Brushes.MediumVioletRed
			});


			TextBlockUpdate.Inlines.Clear();
			TextBlockUpdate.Inlines.Add(new Run("Etat de la mise à jour : ")
			{
				FontWeight = FontWeights.Bold
			});

			string EtatUpdate = "";
			Brush couleur = Brushes.Black;


			// Three separate checks map EtatUpdate to a text and a colour. Any other value leaves
			// an empty label in black.
			if (ClassUpdate.EtatUpdate == -1)
			{
				EtatUpdate = "Echec de la vérification.";
				couleur = Brushes.Red;
			}

			if (ClassUpdate.EtatUpdate == 0)
			{
				EtatUpdate = "A jour !";
				couleur = Brushes.Green;
			}

			if (ClassUpdate.EtatUpdate == 1)
			{
				EtatUpdate = "Une jour mise à jour est disponible.";
				couleur = Brushes.Orange;
			}

            TextBlockUpdate.Inlines.Add(new Run(EtatUpdate)
            {
                Foreground = couleur,
                FontWeight = FontWeights.Bold
            });

            // Both separators are 30 less than the window Width, so a Width of 400 gives 370.
            Separator1.Width = Width - 30;
			Separator2.Width = Width - 30;

			TextBlockInfos.Inlines.Clear();
			TextBlockInfos.Inlines.Add(new Run("Merci pour l'utilisation de mes logiciels !\n\n") { FontWeight  = FontWeights.Bold } );
			TextBlockInfos.Inlines.Add(new Run("Visitez mon site web. Vous trouverez d'autres programmes intéressants. "));
			TextBlockInfos.Inlines.Add(new Run("Vous pourrez aussi signaler un bug ou proposer des améliorations.\n\n"));
			TextBlockInfos.Inlines.Add(new Run("Camille ") { FontWeight  = FontWeights.Bold } );

			TextBlockInfos.Inlines.Add(new Run("♥")
			{
				Foreground = Brushes.Red,
				FontFamily = new FontFamily("Segoe UI Emoji"),
				FontWeight = FontWeights.Bold
			});

			TextBlockInfos.Inlines.Add(new Run(" 🌸")
			{
				Foreground = Brushes.HotPink,
				FontFamily = new FontFamily("Segoe UI Emoji"),
				FontWeight = FontWeights.Bold
			});
		}

		private void Hyperlink_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
		{
			// UseShellExecute passes the URL to the shell, which opens it with the default
			// browser.
			System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(e.Uri.AbsoluteUri)
			{
				UseShellExecute = true
			});

			// Marks the event handled so the hyperlink does not also try to navigate on its own.
			e.Handled = true;
		}
	}
} 
