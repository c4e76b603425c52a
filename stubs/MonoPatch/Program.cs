// Build step mending, in an output folder, two assemblies for Entity Framework 4 on System.Data.SQLite 2.0.4 under
// Mono: System.Data.Entity.dll gets the System.Data.Resources.* that Mono's lacks, from the net48 reference assembly;
// System.Data.SQLite.Linq.dll 1.0.115.5 passes strict = false to 2.0.4's ParseConnectionString.
// Usage: MonoPatch <NuGet package root> <output folder>
using Mono.Cecil;
using Mono.Cecil.Cil;

var entity = AssemblyDefinition.ReadAssembly("/usr/lib/mono/4.5/System.Data.Entity.dll");
var reference = AssemblyDefinition.ReadAssembly(args[0] + "microsoft.netframework.referenceassemblies.net48/1.0.3/build/.NETFramework/v4.8/System.Data.Entity.dll");
foreach (var r in reference.MainModule.Resources.OfType<EmbeddedResource>().Where(r => r.Name.StartsWith("System.Data.Resources.")))
{
    entity.MainModule.Resources.Add(new EmbeddedResource(r.Name, ManifestResourceAttributes.Public, r.GetResourceData()));
}
entity.Write(Path.Combine(args[1], "System.Data.Entity.dll"));

var linq = AssemblyDefinition.ReadAssembly(args[0] + "system.data.sqlite.linq/1.0.115.5/lib/net46/System.Data.SQLite.Linq.dll");
int changes = 0;
foreach (var m in linq.MainModule.GetTypes().SelectMany(t => t.Methods).Where(m => m.HasBody))
{
    var il = m.Body.GetILProcessor();
    foreach (var ins in m.Body.Instructions.ToList())
    {
        if (ins.Operand is MethodReference mr && mr.Name == "ParseConnectionString" && mr.Parameters.Count == 3)
        {
            var repl = new MethodReference(mr.Name, mr.ReturnType, mr.DeclaringType);
            foreach (var p in mr.Parameters)
            {
                repl.Parameters.Add(new ParameterDefinition(p.ParameterType));
            }
            repl.Parameters.Add(new ParameterDefinition(linq.MainModule.TypeSystem.Boolean));
            il.InsertBefore(ins, il.Create(OpCodes.Ldc_I4_0));
            ins.Operand = repl;
            changes++;
        }
    }
}
linq.Write(Path.Combine(args[1], "System.Data.SQLite.Linq.dll"));
Console.WriteLine($"MonoPatch: {changes} call(s) mended -> {args[1]}");
return changes > 0 ? 0 : 1;
