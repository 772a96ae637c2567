/*
 * Scans the local network and shows each responding host as a clickable icon sorted into one of
 * five category panels. ScannerLeReseau takes the first three octets of the first IPv4 address on
 * an up interface that has a gateway, pings the 254 host addresses in parallel through
 * TesterMachine, and turns each "name¶domain¶ip" reply into a category via DetecterCategorie and a
 * tile via AjouterElementAuPanneau. The window state is read from the JSON settings file at
 * construction and written back on closing. A text summary of the last scan is kept in Texte for
 * the Debug menu.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Network
{
    public partial class MainWindow : Window
    {
        readonly string FichierINI = System.IO.Path.Combine(AppContext.BaseDirectory, "Network.ini");

        private readonly ToolTip ToolTipPerso = new ToolTip();
        /// <summary>
        /// Plain-text report rebuilt at the end of every ScannerLeReseau run; it stays null until
        /// the first scan finishes.
        /// </summary>
        string Texte;

        public MainWindow()
        {
            InitializeComponent();

            // The update check is started without awaiting, so the window never waits for it;
            // MenuItemUpdate_Click later reads the state it leaves in ClassUpdate.EtatUpdate.
            this.Loaded += (s, e) =>
            {
                _ = ClassUpdate.CheckForUpdatesAsync();
            };

            this.Loaded += MainWindow_Loaded;
            this.Closing += MainWindow_Closing;

            // A missing settings file is silently ignored so the first run opens with the default
            // state, while any other failure, including a non-numeric value rejected by int.Parse,
            // is reported and the window still opens.
            try
            {
                string text = File.ReadAllText(ClassGlobals.FichierJSON);
                var data = JsonSerializer.Deserialize<Dictionary<string, string>>(text, ClassGlobals.Options);
                if (data != null && data.TryGetValue("WindowState", out string val))
                {
                    // The value is the numeric enum value written by MainWindow_Closing, e.g. "2"
                    // restores Maximized.
                    this.WindowState = (WindowState)int.Parse(val);
                }
            }
            catch (FileNotFoundException) { }
            catch (Exception ex)
            {
                MessageBox.Show($"Impossible de charger les paramètres.\n{ex.Message}", "", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private async void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            await ScannerLeReseau();
        }

        private async void MainWindow_Closing(object? sender, CancelEventArgs e)
        {
            WindowState w = this.WindowState;

            // A minimized state is not saved, so the stored value from an earlier close is kept
            // and the next launch never starts minimized.
            if (w != WindowState.Minimized)
            {
                var dict = new Dictionary<string, string> { ["WindowState"] = ((int)w).ToString() };

                string json = JsonSerializer.Serialize(dict, ClassGlobals.Options);
                File.WriteAllText(ClassGlobals.FichierJSON, json);
            }
        }

        private void MenuDebug_Click(object sender, RoutedEventArgs e)
        {
            MessageBox.Show(Texte, "Debug", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        // --- GESTION DES MENUS ---

        private async void MenuRescanner_Click(object sender, RoutedEventArgs e)
        {
            // Tiles are only ever appended by AjouterElementAuPanneau, so the panels must be
            // emptied before rescanning or every host would appear twice.
            PanelAppareilsMobiles.Children.Clear();
            PanelAutresPeripheriques.Children.Clear();
            PanelImprimantes.Children.Clear();
            PanelInfrastructures.Children.Clear();
            PanelOrdinateurs.Children.Clear();

            // The menu item is disabled while the scan runs so a second click cannot start an
            // overlapping scan; the finally block re-enables it even if the scan throws.
            var menu = sender as MenuItem;
            if (menu != null)
                menu.IsEnabled = false;

            try
            {
                await ScannerLeReseau();
            }
            finally
            {
                if (menu != null)
                    menu.IsEnabled = true;
            }
        }

        private void MenuItemAide_Click(object sender, RoutedEventArgs e)
        {
            string Url = "https://softwares.example/aide.php?ID=" + ClassUpdate.ID.ToString();

            ProcessStartInfo psi = new ProcessStartInfo
            {
                FileName = Url,
                UseShellExecute = true
            };
            Process.Start(psi);
        }

        private void MenuItemSiteWeb_Click(object sender, RoutedEventArgs e)
        {
            string Url = "https://softwares.example";

            ProcessStartInfo psi = new ProcessStartInfo
            {
                FileName = Url,
                UseShellExecute = true
            }; Process.Start(psi);
        }

        private void MenuItemUpdate_Click(object sender, RoutedEventArgs e)
        {
            // EtatUpdate is treated as -1 when the check could not be done, 0 when up to date and
            // 1 when a newer version exists; any other value shows nothing.
            switch (ClassUpdate.EtatUpdate)
            {
                case -1:
                    MessageBox.Show("Impossible de faire une vérification maintenant. Réessayez plus tard !", "Vérifier les mises à jour", MessageBoxButton.OK, MessageBoxImage.Warning);
                    break;

                case 0:
                    MessageBox.Show("Ce programme est à jour.", "Vérifier les mises à jour", MessageBoxButton.OK, MessageBoxImage.Information);
                    break;

                case 1:
                    var url = "http://softwares.example/software.php?ID=" + ClassUpdate.ID.ToString();

                    // Only a Yes answer opens the download page in the default browser through the
                    // shell.
                    if (MessageBox.Show("Une jour mise à jour est disponible.", "Vérifier les mises à jour", MessageBoxButton.YesNo, MessageBoxImage.Information) == MessageBoxResult.Yes)
                    {
                        ProcessStartInfo psi = new ProcessStartInfo
                        {
                            FileName = url,
                            UseShellExecute = true
                        }; Process.Start(psi);
                    }
                    break;
            }
        }

        private void MenuItemApropos_Click(object sender, RoutedEventArgs e)
        {
            var win = new WindowApropos { Owner = this };
            win.ShowDialog();
        }

        // --- SCANNER ET GESTION DU RÉSEAU ---

        public async Task ScannerLeReseau()
        {
            // Fallback prefix used when no suitable interface is found.
            string base_ip = "192.168.1.";
            // Picks the first IPv4 unicast address of an interface that is up and has at least one
            // gateway, which excludes loopback and most virtual adapters without routing.
            var AdresseLocale = NetworkInterface.GetAllNetworkInterfaces()
                .Where(n => n.OperationalStatus == OperationalStatus.Up && n.GetIPProperties().GatewayAddresses.Count > 0)
                .SelectMany(n => n.GetIPProperties().UnicastAddresses)
                .FirstOrDefault(a => a.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork);
            if (AdresseLocale != null)
                base_ip = AdresseLocale.Address.ToString().Substring(0, AdresseLocale.Address.ToString().LastIndexOf('.') + 1);
            var TasksList = new List<Task<string>>();
            var AppareilsMobiles = new List<string>();
            var AutresPeripheriques = new List<string>();
            var Imprimantes = new List<string>();
            var InfrastructureReseau = new List<string>();
            var Ordinateurs = new List<string>();

            // Progress label is hidden again only after the panels and headers are filled.
            LabelEtat.Content = "Scan en cours...";
            LabelEtat.Visibility = Visibility.Visible;

            // Envoi parallèle des Pings
            for (int i = 1; i < 255; i++)
            {
                string IpActuelle = base_ip + i;
                // Tasks are started immediately and not awaited one by one, so all 254 pings run
                // concurrently and the whole sweep takes roughly one timeout rather than 254.
                TasksList.Add(TesterMachine(IpActuelle));
            }

            // Attendre la fin des pings
            string[] resultats = await Task.WhenAll(TasksList);

            // Balayage des résultats
            foreach (string res in resultats)
            {
                // Empty results are hosts that did not answer or whose probe threw, and are
                // skipped.
                if (!string.IsNullOrEmpty(res))
                {
                    string[] Champs = res.Trim().Split('¶');
                    // The whole record is passed as the name, so keyword matching looks at the
                    // host name, the domain and the IP text together.
                    string Categorie = DetecterCategorie(Champs[2], res);
                    string Chaine = $"{Champs[0]}.{Champs[1]} ({Champs[2]})";

                    switch (Categorie)
                    {
                        case "Appareils mobiles":
                            AppareilsMobiles.Add(Chaine);
                            AjouterElementAuPanneau(Champs[0], Champs[1], Champs[2], "/Images/AppareilsMobiles.png", PanelAppareilsMobiles);
                            break;
                        case "Autres périphériques":
                            AutresPeripheriques.Add(Chaine);
                            AjouterElementAuPanneau(Champs[0], Champs[1], Champs[2], "/Images/Autres.png", PanelAutresPeripheriques);
                            break;
                        case "Imprimantes":
                            Imprimantes.Add(Chaine);
                            AjouterElementAuPanneau(Champs[0], Champs[1], Champs[2], "/Images/Imprimantes.png", PanelImprimantes);
                            break;
                        case "Infrastructure réseau":
                            InfrastructureReseau.Add(Chaine);
                            AjouterElementAuPanneau(Champs[0], Champs[1], Champs[2], "/Images/Infrastructures.png", PanelInfrastructures);
                            break;
                        case "Ordinateurs":
                            Ordinateurs.Add(Chaine);
                            AjouterElementAuPanneau(Champs[0], Champs[1], Champs[2], "/Images/Ordinateurs.png", PanelOrdinateurs);
                            break;
                    }
                }
            }

            // Headers show per-category counts from this scan only, since the lists are local to
            // the method.
            GroupBoxAppareilsMobiles.Header = $"Appareils mobiles ({AppareilsMobiles.Count}) :";
            GroupBoxAutresPeripheriques.Header = $"Autres périphériques ({AutresPeripheriques.Count}) :";
            GroupBoxImprimantes.Header = $"Imprimantes & Scanneurs ({Imprimantes.Count}) :";
            GroupBoxInfrastructures.Header = $"Infrastructure réseau ({InfrastructureReseau.Count}) :";
            GroupBoxOrdinateurs.Header = $"Ordinateurs ({Ordinateurs.Count}) :";
            LabelEtat.Visibility = Visibility.Collapsed;

            // Report sections follow the same order as the category checks, each with a count
            // line, a dashed separator and one "name.domain (ip)" line per host.
            Texte = $"Appareils mobiles ({AppareilsMobiles.Count}) :\n";
            Texte += "----------------------------\n";
            for (int i = 0; i < AppareilsMobiles.Count; i++)
                Texte += AppareilsMobiles[i] + "\n";

            Texte += $"\nAutres périphériques ({AutresPeripheriques.Count}) :\n";
            Texte += "--------------------------------\n";
            for (int i = 0; i < AutresPeripheriques.Count; i++)
                Texte += AutresPeripheriques[i] + "\n";

            Texte += $"\nImprimantes & Scanneurs ({Imprimantes.Count}) :\n";
            Texte += "--------------------------------------\n";
            for (int i = 0; i < Imprimantes.Count; i++)
                Texte += Imprimantes[i] + "\n";

            Texte += $"\nInfrastructure réseau ({InfrastructureReseau.Count}) :\n";
            Texte += "--------------------------------\n";
            for (int i = 0; i < InfrastructureReseau.Count; i++)
                Texte += InfrastructureReseau[i] + "\n";

            Texte += $"\nOrdinateurs ({Ordinateurs.Count}) :\n";
            Texte += "---------------------\n";
            for (int i = 0; i < Ordinateurs.Count; i++)
                Texte += Ordinateurs[i] + "\n";
        }

        /// <summary>
        /// Builds one tile of icon plus wrapped name and appends it to the target panel; nothing is
        /// removed here, so callers clear panels before a new scan.
        /// </summary>
        private static void AjouterElementAuPanneau(string NomMachine, string Domaine, string IPLocale, string CheminIcone, Panel PanneauCible)
        {
            StackPanel Bloc = new StackPanel
            {
                Margin = new Thickness(10),
                Width = 110
            };

            // A single tooltip instance is given to both the icon and the name text so both show
            // the same name, domain and IP lines.
            ToolTip ToolTipPerso = new ToolTip
            {
                Background = Brushes.LightYellow,
                Foreground = Brushes.Brown,
                FontSize = 13
            };

            TextBlock texteTooltip = new TextBlock();

            texteTooltip.Inlines.Add(new Run("Nom : ")
            {
                FontWeight = FontWeights.Bold,
                Foreground = Brushes.Black,
            });
            texteTooltip.Inlines.Add(new Run(NomMachine));
            texteTooltip.Inlines.Add(new LineBreak());

            texteTooltip.Inlines.Add(new Run("Domaine : ")
            {
                FontWeight = FontWeights.Bold,
                Foreground = Brushes.Black,
            });
            texteTooltip.Inlines.Add(new Run(Domaine));
            texteTooltip.Inlines.Add(new LineBreak());

            texteTooltip.Inlines.Add(new Run("IP : ")
            {
                FontWeight = FontWeights.Bold,
                Foreground = Brushes.Black,
            });
            texteTooltip.Inlines.Add(new Run(IPLocale));

            ToolTipPerso.Content = texteTooltip;

            Image icone = new Image
            {
                Source = new BitmapImage(new Uri(CheminIcone, UriKind.RelativeOrAbsolute)),
                Height = 48,
                Width = 48,
                ToolTip = ToolTipPerso,
                Cursor = Cursors.Hand
            };

            icone.MouseLeftButtonDown += (s, e) =>
            {
                // Only a double click acts; single clicks are ignored.
                if (e.ClickCount == 2)
                {
                    // Opens the host's shares through the shell by its name first, and only if
                    // starting that process throws does it retry with the raw IP before reporting
                    // both targets.
                    try { Process.Start(new ProcessStartInfo($"\\\\{NomMachine}") { UseShellExecute = true }); }
                    catch
                    {
                        try { Process.Start(new ProcessStartInfo($"\\\\{IPLocale}") { UseShellExecute = true }); }
                        catch (Exception ex)
                        {
                            MessageBox.Show($"Impossible d'accéder à la machine :\n\nCible : \\\\{NomMachine} (\\\\{IPLocale})\nErreur : {ex.Message}", "Erreur Réseau", MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                    }
                }
            };

            TextBlock nomTexte = new TextBlock
            {
                Text = NomMachine,
                HorizontalAlignment = HorizontalAlignment.Center,
                TextAlignment = TextAlignment.Center,
                TextWrapping = TextWrapping.Wrap,
                FontSize = 13,
                Foreground = Brushes.Blue,
                ToolTip = ToolTipPerso
            };

            // Low-alpha blue tint (30 of 255) marks the tile under the mouse and is cleared on
            // leave.
            Bloc.MouseEnter += (s, e) => Bloc.Background = new SolidColorBrush(Color.FromArgb(30, 0, 0, 255));
            Bloc.MouseLeave += (s, e) => Bloc.Background = Brushes.Transparent;

            Bloc.Children.Add(icone);
            Bloc.Children.Add(nomTexte);
            PanneauCible.Children.Add(Bloc);
        }

        /// <summary>
        /// Returns "name¶domain¶ip" for a host that answers a ping, or an empty string for no reply
        /// or any exception.
        /// </summary>
        private static async Task<string> TesterMachine(string IP)
        {
            try
            {
                using (Ping Ping = new Ping())
                {
                    // 100 ms timeout keeps the parallel sweep short; slower hosts are treated as
                    // absent.
                    if ((await Ping.SendPingAsync(IP, 100)).Status == IPStatus.Success)
                    {
                        System.Net.IPHostEntry Donnees;
                        try { Donnees = await System.Net.Dns.GetHostEntryAsync(IP); }
                        catch (System.Net.Sockets.SocketException) { return IP + "¶" + "¶" + IP; }
                        int PosPremierPoint = Donnees.HostName.IndexOf('.');
                        if (PosPremierPoint < 0)
                            return Donnees.HostName.Trim() + "¶" + "¶" + IP;
                        string NomMachine = Donnees.HostName.Substring(0, PosPremierPoint).Trim().Replace(".home", "");
                        // Everything after the first dot is the domain, e.g. "pc1.home.lan" gives
                        // name "pc1" and domain "home.lan".
                        string Domaine = Donnees.HostName.Substring(PosPremierPoint + 1).Trim();

                        return NomMachine + "¶" + Domaine + "¶" + IP;
                    }
                }
            }
            catch { }
            return string.Empty;
        }

        /// <summary>
        /// Matching is case-insensitive substring search and the first matching rule wins, so a
        /// name containing both "iphone" and "print" is classed as a mobile device.
        /// </summary>
        public static string DetecterCategorie(string IP, string Nom)
        {
            string NomEnMinuscule = (Nom ?? "").ToLower();
            if (NomEnMinuscule.Contains("iphone") || NomEnMinuscule.Contains("android") || NomEnMinuscule.Contains("ipad") || NomEnMinuscule.Contains("chromecast")) return "Appareils mobiles";
            if (NomEnMinuscule.Contains("tv") || NomEnMinuscule.Contains("shield")) return "Autres périphériques";
            if (NomEnMinuscule.Contains("print") || NomEnMinuscule.Contains("hp") || NomEnMinuscule.Contains("epson") || NomEnMinuscule.Contains("canon") || NomEnMinuscule.Contains("brother")) return "Imprimantes";
            if (IP.EndsWith(".1") || IP.EndsWith(".254") || NomEnMinuscule.Contains("gateway") || NomEnMinuscule.Contains("livebox") || NomEnMinuscule.Contains("router")) return "Infrastructure réseau";
            // Any host not caught by the rules above falls back to computers.
            return "Ordinateurs";
        }
    }
}
