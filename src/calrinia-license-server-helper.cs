using System;
using System.Security.Principal;
using System.Diagnostics;
using System.IO;

namespace QuataVia
{

    class Messaging
    {
        //Display messages to operate tool

        public string chammy = @"
                    ###+###++###+                                                                   
                  ####+++++-------+#+            ##+###          +########-                         
                 #+############++--++#######++#####+#+-+++##++#++----++-+###                        
                -#++#####+++++#+++++++-+++---+-++----++++-+--++++++++#####+++#                      
               ###++####+++++++++++-++++++--+++++++++++++++++++++#+++++++##++#+                     
               ###++#####++++++++++-+++###++----+++-+++++++++++++++++--+++#####+###+                
               ####+#####+++++++++##+-+++++++++++++++++++++##########++++++++-+++++--+###+#         
               ###+++####+++++++###-++++++#+++++++++++##++++++++++++++++++++++++++++++++++-++       
                ###########+++#####-++++#+++---------+-+++++++++++++++++---+++++++++++##+++++#      
                 ########+++#######+++++++----------------+++++++++++++++++++-------+++++++++++     
                  #####+++++#######+++++++-----------------+++++++++++++++++-------++++-+++##+#-    
                   ###+++++##########+++#++----------------+++#+++++++++#+++++++++++++-+++++++##    
                  ##+++++++###++####+++++++-----------------++++++++++++++++----------++++++##+#    
                 ##++++++++###+++###+#+++##+++++++++---------#+++++++++++++++++++++--------+#+##    
               ###+++++++++###+++###+#+++++++++++++++++---++-+++++++++++++##+++++++--------+#+##+   
               ##+++++++++++###++####++#+++++++++++++++++++++++#+++++++++++++++++++++++++++++##+#   
              -##+#+++++++++###++####+++++#+#+++++++++++++++++++++++++++++++#++++++++++++++++#++#+  
              ###+++++++++++##########++++++##++++++++++++++++##+++++++++++##+++############+#+++#  
             ###+++++++++++++#########++###+++++++####+#++###+++++#####++##+++###############++++#  
      #+     ###+++++++++++++###########++++++++++#+++##++##++++#########+-#++++++++##+++#++++++##  
  ####++#    ##+++++++++++++++#######################################################++#########    
+########## -###+++++++++++++++#+++++##########++################################+++++######        
 ######++#-+######+##++++++++++++#--++++++++++++######+++++###############++++++###+++++++++#       
#######++#++++++######++++++++++++--+#+++++++##++++++++++++##############+++++++---+++++++##        
 #########+++++++++##+++++++++++++++++++++++++++++++++++++++############+++++++-----+++++++#+       
   #######++++++++++++##++++++++++++++-------+++++++++++++++############++++++++----++++###         
    +####+++++++++++++++###++++++++++++++--++++++++++++++++++#++++######+++++++++++++++++##-        
      ###+++++++++++++++++####+++++++++++++++++++++++++++++++++----+####++++++++++++++####          
        ####++++++++++++++++######++++++++++++++++++++++++++++++-----+#+++++++++++######+           
        +########+++++++++++++##########+++++++++++++++++++++++++++++++#++++++++####+               
          +#########+++++++++++#############+++++++++++++++++++++#####++++##########+               
           #############+++++++++##################+#++++#++#+#+++++++##########+++++-+#+           
           ################################+++++##++++++################+++####++++++++++++#########
          ###############################+++##++++++++++++++++++++++#+++++-++#++++++++++++++#+######
    #### ##############################+++++++++++++++++++++++++++++++++-+--+++++++++++++++#++#####+
    ###++#####################+++#+++++----++++++++++++++++++++++++++--------+##++++++++++##########
    +########################++++++#++---+--------++++++++++++++++------+---++#################+    
    +######################+++++++++----+-+------------+++++++++--------------#########+   ###      
     +#####################++#++#++++--+---+------+------+++++----+------+---+#+ --                 
      +#####################++++++++-------------+---------------------------#++                    
       ###################++++++++++++++++-----+-----------------------++--++#                      
        +##################+++++++++++++++----+------------------------++++#++                      
           +###############+++#++++++++++++++++------+--------------++++########+                   
             +#############+++#++++######+++++++++++--------+++++++++####++++++#+#                  
                    +#############++--++++#++++++++++++++++++++++#####++++++++###+                  
                         +#######+#+++##++##+++++++++++########+      -+++####+                     
                                ##########                                                          

                            
";

        public string help = @"This application has the following functions:

-uuid       - Displays UUID of your system. This may differ from other UUIDs you may have generated.
-uuid /save - Saves your UUID of your system to a .txt file in the execution folder.
-chkadm     - Re-runs elevation check. Shouldn't differ than the resulst from the elevation check on start-up.
-regsvc     - Registers the Calrinia License Server (RLM) as a Windows Service.
-delsvc     - Deletes the Calrinia License Server (RLM) from Windows Services.
-genlic     - This generates the .lic file required to point Calrinia Space to the license server.
-interface  - Opens the License Server web interface in your default browser. Server must be running on THIS machine.
-quit       - You've guessed it, this allows you to quit this application.

";

        public string intro = @"
Calrinia License Server Setup v0.6
-----------------------------------

This application allows UUID generation, registering the 'Calrinia License Server' (RLM) as a service in Windows as well as other functions.

Issue '-help' command for more information.


";

        public string elevationTrue = @"
";

        public string elevationFalse = @"
";

        public string holoLogo = @"

            +++++                                                                                                                
         +++++++++++                                                                                                             
       ###+++++++++++#                                                                                                           
 ### ######++++++++++####         ###    ####   ########   ####      #########   ##       ++   +++++++++  ++      ++++++++++++++ 
 ###########+++++++++######       ###    ####  ########### ####     ###########  ##       ++  +++         ++      +++     +      
 ############++++++++#######      ###    #### ####    #### ####     ####   ####  ##       ++ +++          ++      +++     +      
 ############    ++++#######      ########### ####    #### ####    ####    ##### ##       ++ +++    ++++  +++++++++++     +      
 #############  +++++#######      ########### ####    #### ####    ####    ##### ##       ++ +++    ++++  ++      +++     +      
 #############++++++++######      ###    #### #####  ##### ####     ####   ####  ##       ++  ++      ++  ++      +++     +      
   ###########++++++++++####      ###    ####  ##########  ####################  ##       ++  +++     ++  ++      +++     +      
      ########++++++++++  ##      ###    ####    #######   #########  #######    #######+ ++    ++++++++  ++       +      +      
        ######+++++++                                                                                                            
          ####+++++                                                                                                              
             #++                                                                                                                 

";


    }
    class Program
    {
        //Check if elevated
        static Boolean CheckElevation()
        {
            var identity = WindowsIdentity.GetCurrent();
            var principal = new WindowsPrincipal(identity);
            Boolean elevated;

            if (principal.IsInRole(WindowsBuiltInRole.Administrator))
            {
                Console.ForegroundColor = ConsoleColor.Red;
                Console.WriteLine("You are running with elevation/administrative privileges");
                Console.ResetColor();
                Console.WriteLine("This is informational only, elevation/administrative priveleges aren't necessarily required.");
                Console.WriteLine("\n");
                elevated = true;
            }
            else
            {
                Console.ForegroundColor = ConsoleColor.Blue;
                Console.WriteLine("You are running without elevation/administrative priveleges.");
                Console.ResetColor();
                Console.WriteLine("This is informational only, elevation/administrative priveleges aren't necessarily required.");
                Console.WriteLine("\n");
                elevated = false;
            }

            return elevated;
        }

        static void Main(string[] args)
        {
            
            String uuid;
            
            //Messages and menu item class
            Messaging messages = new Messaging();

            //Intro messages
            Console.WriteLine(messages.intro);

            //Check if elevated
            Boolean elevated = CheckElevation();


            Boolean quit = false;

            //Stays within loop until we want to break

            while (quit == false) { 

               

                //Issue a command
                string input = Console.ReadLine();

                //Commands

                switch (input)
                {
                    case "-help":
                        Console.WriteLine(messages.help);
                        break;

                    case "-uuid":

                        //Actually do a UUID and output to Standard Output
                        //This doesn't look as pretty as it's redirecting all the output, so we can just display what we want
                        Process rlmuuid = new Process { StartInfo = new ProcessStartInfo("rlmutil.exe", "rlmhostid -q uuid") };
                        rlmuuid.StartInfo.UseShellExecute = false;
                        rlmuuid.StartInfo.CreateNoWindow = true;
                        rlmuuid.StartInfo.RedirectStandardOutput = true;
                        rlmuuid.StartInfo.RedirectStandardError = true;                        
                        rlmuuid.Start();
                        rlmuuid.WaitForExit();

                        //Grab stdout and stderr to vars
                        uuid = rlmuuid.StandardOutput.ReadToEnd();          
                        string standardError = rlmuuid.StandardError.ReadToEnd();

                        //Grab exit code
                        int exitCode = rlmuuid.ExitCode;

                        Console.WriteLine(uuid);
                        Console.WriteLine("\n");

                        break;

                    case "-uuid /save":

                        //Actually do a UUID and output to Standard Output
                        //This doesn't look as pretty as it's redirecting all the output, so we can just display what we want
                        Process rlmuuid2 = new Process { StartInfo = new ProcessStartInfo("rlmutil.exe", "rlmhostid -q uuid") };
                        rlmuuid2.StartInfo.UseShellExecute = false;
                        rlmuuid2.StartInfo.CreateNoWindow = true;
                        rlmuuid2.StartInfo.RedirectStandardOutput = true;
                        rlmuuid2.StartInfo.RedirectStandardError = true;
                        rlmuuid2.Start();
                        rlmuuid2.WaitForExit();

                        //Grab stdout
                        string uuid2 = rlmuuid2.StandardOutput.ReadToEnd();
                        string computerName = Environment.MachineName;

                        Console.WriteLine("\n" + uuid2 + "\nA file (" + computerName + "_UUID.txt) has been generated with your UUID.");
                        Console.WriteLine("Please privde this UUID to the Calrinia Licensing Team or use it for online activation.");

                        using (StreamWriter outputFile = new StreamWriter(computerName + "_UUID.txt"))
                        {
                            outputFile.WriteLine(uuid2);
                        }

                        Console.WriteLine("\n");

                        break;

                    case "-quit":

                        //We're done here
                        quit = true;
                        break;

                    case "-regsvc":

                        //Warn if we're not all powerful
                        if (elevated != true)
                        {
                            Console.WriteLine("This operation requires elevation, which you currently do not have. Please start this application again as administator\n");
                            break;
                        }

                        //Literally register our license server to Windows services
                        Process rlmserversvc = new Process { StartInfo = new ProcessStartInfo("rlm.exe", "-install_service -service_name calrinia-license-server -dlog .\\server.log") };
                        rlmserversvc.StartInfo.UseShellExecute = false;
                        rlmserversvc.StartInfo.CreateNoWindow = true;
                        rlmserversvc.StartInfo.RedirectStandardOutput = true;
                        rlmserversvc.StartInfo.RedirectStandardError = true;
                        rlmserversvc.Start();
                        rlmserversvc.WaitForExit();

                        String rlmserversvcOutput = rlmserversvc.StandardOutput.ReadToEnd();

                        //Attempt to auto-start after registering
                        Console.WriteLine("Attempting to start service...");
                        Process startsvc = new Process { StartInfo = new ProcessStartInfo("sc.exe", "start \"calrinia-license-server\"") };
                        startsvc.StartInfo.UseShellExecute = false;
                        startsvc.StartInfo.CreateNoWindow = true;
                        startsvc.StartInfo.RedirectStandardOutput = true;
                        startsvc.StartInfo.RedirectStandardError = true;
                        
                        startsvc.Start();
                        startsvc.WaitForExit();

                        string startsvcOutput = startsvc.StandardOutput.ReadToEnd();

                        Console.WriteLine(rlmserversvcOutput + "Your service has been resgistered with Windows under 'calrinia-license-server'.");
                        Console.WriteLine("Navigating to web interface of the server now...");

                        //Launch interface in default browser on localhost:5054
                        Process.Start("http://localhost:5054");

                        Console.WriteLine("\n");

                        break;

                    case "-delsvc":

                        //Warn if we're not all powerful
                        if (elevated != true)
                        {
                            Console.WriteLine("This operation requires elevation, which you currently do not have. Please start this application again as administator\n");
                            break;
                        }


                        //Attempt to stop before removing
                        Process stopsvc = new Process { StartInfo = new ProcessStartInfo("sc.exe", "stop \"calrinia-license-server\"") };

                        stopsvc.StartInfo.UseShellExecute = false;
                        stopsvc.StartInfo.CreateNoWindow = true;
                        stopsvc.StartInfo.RedirectStandardOutput = true;
                        stopsvc.StartInfo.RedirectStandardError = true;
                        
                        stopsvc.Start();

                        stopsvc.WaitForExit();

                        String stopsvcOutput = stopsvc.StandardOutput.ReadToEnd();

                        Console.WriteLine(stopsvcOutput + "We have stopped the \"calrinia-license-server\" service.");

                        //Actually do remove from services
                        Process removesvc = new Process { StartInfo = new ProcessStartInfo("rlm.exe", "-delete_service -service_name calrinia-license-server") };
                        removesvc.StartInfo.UseShellExecute = false;
                        removesvc.StartInfo.CreateNoWindow = true;
                        removesvc.StartInfo.RedirectStandardOutput = true;
                        removesvc.StartInfo.RedirectStandardError = true;
                        
                        removesvc.Start();
                        removesvc.WaitForExit();

                        string removesvcOutput = removesvc.StandardOutput.ReadToEnd();

                        Console.WriteLine(removesvcOutput + "Your service 'calrinia-license-server' has been removed from Windows services.");
                        Console.WriteLine("\n");
                        break;

                    case "-genlic":

                        //Get our LIC file name
                        Console.WriteLine("What do you want to call your .lic file?");
                        string licname = Console.ReadLine();

                        //Get our server IP
                        Console.WriteLine("What is the IP of your license server? Don't worry, if you get it wrong, you can still manually edit the file after.");
                        string serverip = Console.ReadLine();

                        //Format this string
                        string licstring = "SERVER " + serverip + " ANY";

                        //Actually write to a file            
                        using (StreamWriter outputFile = new StreamWriter(licname + "_for_client.lic"))
                        {
                            outputFile.WriteLine(licstring);
                        }

                        Console.WriteLine("Your license file has been saved to the execution folder.");
                        Console.WriteLine("\n");

                        break;

                    case "-interface":

                        //Launch interface in default browser on localhost:5054
                        Process.Start("http://localhost:5054");
                        Console.WriteLine("\n");
                        break;

                    case "-chkadm":

                        //Re-run the elevation check from start-up
                        elevated = CheckElevation();
                        break;

                    case "-chammy":

                        Console.WriteLine(messages.chammy);
                        break;
                }

            }


        }
    }
}
