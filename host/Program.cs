// Starts the app in the host and reads a person's commands from standard input, one a line;
// the screen is drawn after each command and whenever it changes on its own.
using PelveTra.Host;

var host = new PhoneHost();
var output = new object();
bool quitting = false;
host.ScreenChanged = screen =>
{
    lock (output) Console.Write(screen);
};
// The app may end the process itself (as its Android build does on back from the login page).
AppDomain.CurrentDomain.ProcessExit += (_, _) =>
{
    if (!quitting) Console.WriteLine("(the app has closed)");
};
host.Start();
// A person waits until the launch screen has gone and the app has settled before the first command.
for (var end = DateTime.UtcNow.AddSeconds(60); DateTime.UtcNow < end && PhoneHost.Loop.Invoke(() => host.TopPage is null or PelveTra.Views.LaunchScreenView);)
{
    Thread.Sleep(50);
}
string first = host.Execute("");
Console.WriteLine("commands: tap TEXT [N] | type FIELD TEXT | back | sleep MINUTES | link URL | finger yes|no | quit");
lock (output) Console.Write(first);
string line;
while ((line = Console.ReadLine()) != null)
{
    string screen = host.Execute(line);
    if (screen == "quit")
    {
        break;
    }
    lock (output) Console.Write(screen);
}
quitting = true;
