// Build step that mends two assemblies for running Entity Framework 4 on System.Data.SQLite 2.0.4 under Mono.
//  sde <mono System.Data.Entity.dll> <net48 reference System.Data.Entity.dll> <out.dll>
//      Mono's System.Data.Entity.dll has none of its System.Data.Resources.* (the CSDL/SSDL/MSL schemas):
//      copy them in from the reference assembly.
//  linq <System.Data.SQLite.Linq.dll 1.0.115.5> <out.dll>
//      It calls SQLiteConnection.ParseConnectionString(string, bool, bool); 2.0.4 has a fourth parameter,
//      bool strict: pass false.
using Mono.Cecil;
using Mono.Cecil.Cil;

var resolver = new DefaultAssemblyResolver();
resolver.AddSearchDirectory("/usr/lib/mono/4.5");
var asm = AssemblyDefinition.ReadAssembly(args[1], new ReaderParameters { InMemory = true, AssemblyResolver = resolver });
int changes = 0;
if (args[0] == "sde")
{
    var have = new HashSet<string>(asm.MainModule.Resources.Select(r => r.Name));
    foreach (var r in AssemblyDefinition.ReadAssembly(args[2]).MainModule.Resources.OfType<EmbeddedResource>())
    {
        if (r.Name.StartsWith("System.Data.Resources.", StringComparison.Ordinal) && have.Add(r.Name))
        {
            asm.MainModule.Resources.Add(new EmbeddedResource(r.Name, ManifestResourceAttributes.Public, r.GetResourceData()));
            changes++;
        }
    }
}
else
{
    foreach (var m in asm.MainModule.GetTypes().SelectMany(t => t.Methods).Where(m => m.HasBody))
    {
        var il = m.Body.GetILProcessor();
        foreach (var ins in m.Body.Instructions.ToList())
        {
            if (ins.Operand is MethodReference mr && mr.Name == "ParseConnectionString"
                && mr.DeclaringType.Name == "SQLiteConnection" && mr.Parameters.Count == 3)
            {
                var repl = new MethodReference(mr.Name, mr.ReturnType, mr.DeclaringType);
                foreach (var p in mr.Parameters)
                {
                    repl.Parameters.Add(new ParameterDefinition(p.ParameterType));
                }
                repl.Parameters.Add(new ParameterDefinition(asm.MainModule.TypeSystem.Boolean));
                il.InsertBefore(ins, il.Create(OpCodes.Ldc_I4_0));
                ins.Operand = repl;
                changes++;
            }
        }
    }
}
asm.Write(args.Last());
Console.WriteLine($"MonoPatch {args[0]}: {changes} change(s) -> {args.Last()}");
return changes > 0 ? 0 : 1;
