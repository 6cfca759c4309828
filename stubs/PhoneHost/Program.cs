// Entry point of the phone stand-in: the arguments are commands carried out before the app starts
// (such as "nfc off"), then one command a line from standard input until it ends.
using PhoneHost;

using var phone = new Phone(Console.Out);
foreach (var command in args)
    phone.Do(command);
phone.Start();
while (Console.ReadLine() is { } line)
{
    if (line.Trim().Length > 0)
        phone.Do(line);
}
