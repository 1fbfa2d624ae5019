// Stands in for the product's Windows installer: writes into the registry (Mono keeps it in files)
// what the installer and regtlib/regasm would write. Run once with mono before the programs.
using System;
using System.IO;
using Microsoft.Win32;

static class Register
{
    static void Main()
    {
        // The install folder is the one holding this program, the assemblies and Groups.xml.
        string bin = Path.GetDirectoryName(Path.GetFullPath(typeof(Register).Assembly.Location));

        Set(Registry.LocalMachine, @"Software\NorvaLia\CALRAFEN", "path", bin);
        Set(Registry.LocalMachine, @"Software\NorvaLia\CALRAFEN\ProductVersion", "SetAccess", 1);
        // The recorder's type library: its key alone makes the product count the recorder as installed.
        Set(Registry.ClassesRoot, @"TypeLib\{3C3A3746-9246-49EE-BA4C-112AB5349CD2}", null, null);

        // The managed stand-ins of the outside COM servers, as regasm registers a managed server.
        string[,] servers =
        {
            { "{75B7127D-D31D-4B3D-9098-DA0826A4730C}", "ComServers.Recorder", "ComServers.dll" },
            { "{FB7FFDA6-DBD4-4A2C-8CC6-F6F2C4F34C3C}", "ComServers.Player", "ComServers.dll" },
            { "{EA27FDED-EB68-48FE-9E5E-931F3C561DA9}", "ComServers.AsfWriter", "ComServers.dll" },
            { "{A0418111-CD85-4969-8385-297EC9EBB3A8}", "ComServers.PlayCtrl", "ComServers.dll" },
            { "{85DE1C45-2C66-101B-B02E-04021C009402}", "AcrobatServer.AcroApp", "AcrobatServer.dll" },
            { "{72498821-3203-101B-B02E-04021C009402}", "AcrobatServer.AcroAVDoc", "AcrobatServer.dll" },
        };
        for (int i = 0; i < servers.GetLength(0); i++)
        {
            string key = @"CLSID\" + servers[i, 0] + @"\InprocServer32";
            Set(Registry.ClassesRoot, key, "Class", servers[i, 1]);
            Set(Registry.ClassesRoot, key, "CodeBase", Path.Combine(bin, servers[i, 2]));
        }
        // The in-document play control is created by its ProgID.
        Set(Registry.ClassesRoot, @"CALRAFENPlayCtrl.CALRAFENPlayCtrlCtrl.1\CLSID", "", "{A0418111-CD85-4969-8385-297EC9EBB3A8}");
    }

    /// <summary>Creates the key and, when a name is given, writes the value (int as DWORD, string as REG_SZ).</summary>
    static void Set(RegistryKey root, string key, string name, object value)
    {
        using (RegistryKey k = root.CreateSubKey(key))
        {
            if (name != null)
                k.SetValue(name, value);
        }
        Console.WriteLine("{0}\\{1} {2} = {3}", root.Name, key, name ?? "(key)", value);
    }
}
