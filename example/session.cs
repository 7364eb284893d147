// Does the client program's part: logs in to the application server through the bridge, makes a
// few calls and prints what comes back. Start the server first (see README.md).
var bridge = new KNmCatcnBD.KNmCatcn();
bridge.Set_Appserver("localhost:8733", "KNmCatcnWCF");

object salida;
string error;
int login = bridge.ProgramLogin(new object[] { "ADMIN" }, out salida, out error);
Console.WriteLine("ProgramLogin: " + login + " " + string.Join(", ", (object[])salida) + " " + error);

Console.WriteLine("AS_GetProviderNames: " + bridge.AS_GetProviderNames());

int recsOut;
object parametros = new object[] { "NIT", 800123 };
object ownerData = "pagina 1";
object registros = bridge.AS_GetRecords("Empleados", -1, out recsOut, 0, "", ref parametros, ref ownerData);
Console.WriteLine("AS_GetRecords: " + recsOut + " " + string.Join(", ", (object[])registros));

int generic = bridge.Generic(new object[] { "NOMINA", 2026 }, out salida);
Console.WriteLine("Generic: " + generic + " " + string.Join(", ", (object[])salida));

Console.WriteLine("BuscarFechaServidor: " + bridge.BuscarFechaServidor());

bridge.Dispose();
