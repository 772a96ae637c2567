/*
 * Checks a server for a newer version by fetching a text reply tagged with [VERSION] and comparing
 * the tagged value with the running assembly version as strings. The result is stored in
 * EtatUpdate, which the about window reads. When the versions differ, a prompt on the UI thread
 * offers to open the download page.
 */
using System;
using System.Reflection;
using System.Threading.Tasks;
using System.Net.Http;
using System.Windows;

public static class ClassUpdate
{
    public static string Version
    {
        get
        {
            Assembly assembly = Assembly.GetExecutingAssembly();
            Version version = assembly.GetName().Version;

            return version?.ToString() ?? "1.0.0.0";
        }
    }

    private static readonly HttpClient client = new HttpClient();

    /// <summary>
    /// -1 means the check failed or has not finished, 0 means up to date, and 1 means a different
    /// version was found.
    /// </summary>
    public static int EtatUpdate = -1;

    public static int ID = 8;

    public static async Task CheckForUpdatesAsync()
    {
        try
        {
            client.Timeout = TimeSpan.FromSeconds(5);
            string url = "http://softwares.vendor.example/update.php?ID=" + ID.ToString();
            var response = await client.GetStringAsync(url).ConfigureAwait(false);

          
            string VersionServeur = response.Trim();

			if (VersionServeur.Contains("[VERSION]"))
			{
				VersionServeur = VersionServeur.Replace("[VERSION]", "").Trim();
				VersionServeur = VersionServeur.Replace("[/VERSION]", "").Trim();

				if (!string.IsNullOrEmpty(VersionServeur) && VersionServeur != Version)
				{
					// ConfigureAwait(false) may resume this method on a pool thread, so Invoke
					// moves the flag update and the dialog onto the UI thread.
					Application.Current.Dispatcher.Invoke(() =>
					{
                        EtatUpdate = 1;

						var result = MessageBox.Show(
							$"Une nouvelle version est disponible !\n" +
							$"Version actuelle : {Version}\n" +
							$"Version disponible : {VersionServeur}\n" +
							"Voulez-vous la télécharger ?",
							"Mise à jour",
							MessageBoxButton.YesNo,
							MessageBoxImage.Information);

						if (result == MessageBoxResult.Yes)
						{
							System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo
							{
                                FileName = "http://softwares.vendor.example/software.php?ID="+ ID.ToString(),
                                UseShellExecute = true
							});
						}
					});
                

					return;
				}

                EtatUpdate = 0;

                return;
			}


            EtatUpdate = -1;
        }
        catch
        {
            
        }
    }
}
