// Stand-in for the networking library Mirror's weaver: a post-build step that rewrites an assembly
// (Assembly-CSharp.dll in obj/, before it is copied to bin/) so that each [Command], [ClientRpc]
// and [TargetRpc] method of a NetworkBehaviour crosses the network. The method's body moves into a
// new private method "UserCode_<name>" that carries a copy of the attribute; the method itself now
// hands its arguments to NetworkBehaviour.SendCommandInternal / SendRPCInternal /
// SendTargetRPCInternal with the key "<declaring type>:UserCode_<name>". A marker type
// "<MirrorStandInWoven>" makes a second run do nothing.
//
// Usage: MirrorWeaver <assembly.dll> [<file with one reference path per line> | <reference dir>]...
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Mono.Cecil;
using Mono.Cecil.Cil;

/// <summary>
/// Main passes the assembly path and the remaining arguments to Weave. Weave builds a resolver from
/// the assembly's own folder plus each reference directory, or the folders of the paths listed in a
/// reference file. It reads the assembly and any portable PDB fully into memory, rewrites each
/// qualifying method through WeaveMethod, adds the marker type and writes both files back in place.
/// Main returns 2 when no assembly is given, 1 on any exception, and 0 otherwise, including when
/// the assembly was already woven.
/// </summary>
internal static class Program
{
    private const string Marker = "<MirrorStandInWoven>";
    private static readonly string[] RemoteAttributes = { "Mirror.CommandAttribute", "Mirror.ClientRpcAttribute", "Mirror.TargetRpcAttribute" };

    private static int Main(string[] args)
    {
        if (args.Length < 1)
        {
            Console.Error.WriteLine("usage: MirrorWeaver <assembly.dll> [<reference list file> | <reference dir>]...");
            return 2;
        }
        string path = Path.GetFullPath(args[0]);
        try
        {
            return Weave(path, args.Skip(1));
        }
        catch (Exception e)
        {
            Console.Error.WriteLine("MirrorWeaver: error: " + path + ": " + e);
            return 1;
        }
    }

    private static int Weave(string path, IEnumerable<string> references)
    {
        using var resolver = new DefaultAssemblyResolver();
        resolver.AddSearchDirectory(Path.GetDirectoryName(path));
        foreach (string reference in references)
        {
            if (Directory.Exists(reference))
                resolver.AddSearchDirectory(reference);
            else if (File.Exists(reference))
                foreach (string dir in File.ReadAllLines(reference).Where(l => l.Trim().Length > 0).Select(l => Path.GetDirectoryName(l.Trim())).Distinct())
                    resolver.AddSearchDirectory(dir);
        }

        // Read from memory so that the files can be written over.
        string pdbPath = Path.ChangeExtension(path, ".pdb");
        bool symbols = File.Exists(pdbPath);
        var readerParameters = new ReaderParameters { AssemblyResolver = resolver, ReadingMode = ReadingMode.Immediate };
        if (symbols)
        {
            readerParameters.ReadSymbols = true;
            readerParameters.SymbolStream = new MemoryStream(File.ReadAllBytes(pdbPath));
            readerParameters.SymbolReaderProvider = new PortablePdbReaderProvider();
        }
        using AssemblyDefinition assembly = AssemblyDefinition.ReadAssembly(new MemoryStream(File.ReadAllBytes(path)), readerParameters);
        ModuleDefinition module = assembly.MainModule;
        if (module.GetType(Marker) != null)
        {
            Console.WriteLine("MirrorWeaver: " + Path.GetFileName(path) + " is already woven");
            return 0;
        }

        int woven = 0;
        foreach (TypeDefinition type in module.GetTypes().ToList())
        {
            foreach (MethodDefinition method in type.Methods.ToList())
            {
                CustomAttribute attribute = method.CustomAttributes.FirstOrDefault(a => RemoteAttributes.Contains(a.AttributeType.FullName));
                if (attribute == null)
                    continue;
                TypeDefinition networkBehaviour = FindNetworkBehaviour(type);
                // A method that fails one of these checks only gets a warning and is skipped, so
                // the build goes on. Mirror's own weaver reports such methods as errors and the
                // weave fails.
                string problem = networkBehaviour == null ? "its class is not a NetworkBehaviour"
                    : method.IsStatic ? "it is static"
                    : method.ReturnType.MetadataType != MetadataType.Void ? "it does not return void"
                    : method.HasGenericParameters ? "it is generic"
                    : method.Parameters.Any(p => p.ParameterType.IsByReference) ? "it has ref or out parameters"
                    : null;
                if (problem != null)
                {
                    Console.WriteLine("MirrorWeaver: warning: " + type.FullName + "." + method.Name + " is not woven: " + problem);
                    continue;
                }
                WeaveMethod(module, type, method, attribute, networkBehaviour);
                woven++;
            }
        }

        module.Types.Add(new TypeDefinition("", Marker, TypeAttributes.NotPublic | TypeAttributes.Abstract | TypeAttributes.Sealed, module.TypeSystem.Object));
        var writerParameters = new WriterParameters();
        if (symbols)
        {
            writerParameters.WriteSymbols = true;
            writerParameters.SymbolWriterProvider = new PortablePdbWriterProvider();
        }
        assembly.Write(path, writerParameters);
        Console.WriteLine("MirrorWeaver: " + Path.GetFileName(path) + ": " + woven + " remote call methods woven");
        return 0;
    }

    private static TypeDefinition FindNetworkBehaviour(TypeDefinition type)
    {
        for (TypeReference b = type.BaseType; b != null;)
        {
            TypeDefinition definition = b.Resolve();
            if (definition == null)
                return null;
            if (definition.FullName == "Mirror.NetworkBehaviour")
                return definition;
            b = definition.BaseType;
        }
        return null;
    }

    private static T Named<T>(CustomAttribute attribute, string name, T fallback)
    {
        foreach (CustomAttributeNamedArgument argument in attribute.Fields.Concat(attribute.Properties))
            if (argument.Name == name)
                return (T)argument.Argument.Value;
        return fallback;
    }

    private static bool IsConnection(TypeReference type)
        => type.FullName == "Mirror.NetworkConnection" || type.FullName == "Mirror.NetworkConnectionToClient";

    private static bool NeedsBox(TypeReference type)
        => type.IsGenericParameter || (!type.IsArray && (type.IsValueType || type.IsPrimitive || (type.Resolve()?.IsValueType ?? false)));

    private static void WeaveMethod(ModuleDefinition module, TypeDefinition type, MethodDefinition method, CustomAttribute attribute, TypeDefinition networkBehaviour)
    {
        string name = "UserCode_" + method.Name;
        for (int n = 2; type.Methods.Any(m => m.Name == name); n++)
            name = "UserCode_" + method.Name + "__" + n;

        // The new method takes the old body, its parameters, its debug information and the attribute.
        var userCode = new MethodDefinition(name, MethodAttributes.Private | MethodAttributes.HideBySig, method.ReturnType);
        foreach (ParameterDefinition p in method.Parameters)
            userCode.Parameters.Add(new ParameterDefinition(p.Name, p.Attributes, p.ParameterType));
        var copy = new CustomAttribute(attribute.Constructor);
        foreach (CustomAttributeArgument a in attribute.ConstructorArguments)
            copy.ConstructorArguments.Add(a);
        foreach (CustomAttributeNamedArgument a in attribute.Fields)
            copy.Fields.Add(a);
        foreach (CustomAttributeNamedArgument a in attribute.Properties)
            copy.Properties.Add(a);
        userCode.CustomAttributes.Add(copy);
        type.Methods.Add(userCode);

        MethodBody body = method.Body;
        userCode.Body = body;
        ParameterDefinition self = body.ThisParameter;
        foreach (Instruction instruction in body.Instructions)
            if (instruction.Operand is ParameterDefinition p && p != self && p.Method == method && p.Index >= 0)
                instruction.Operand = userCode.Parameters[p.Index];
        foreach (SequencePoint point in method.DebugInformation.SequencePoints)
            userCode.DebugInformation.SequencePoints.Add(point);
        method.DebugInformation.SequencePoints.Clear();
        userCode.DebugInformation.Scope = method.DebugInformation.Scope;
        method.DebugInformation.Scope = null;

        // The old method now sends: this.Send…Internal([conn,] key, new object[] { args… }, [flag,] channel).
        string kind = attribute.AttributeType.FullName;
        string sender = kind == "Mirror.CommandAttribute" ? "SendCommandInternal" : kind == "Mirror.ClientRpcAttribute" ? "SendRPCInternal" : "SendTargetRPCInternal";
        MethodReference send = module.ImportReference(networkBehaviour.Methods.First(m => m.Name == sender));
        string key = type.FullName.Replace('/', '+') + ":" + name;

        method.Body = new MethodBody(method);
        ILProcessor il = method.Body.GetILProcessor();
        il.Emit(OpCodes.Ldarg_0);
        if (sender == "SendTargetRPCInternal")
        {
            if (method.Parameters.Count > 0 && IsConnection(method.Parameters[0].ParameterType))
                il.Emit(OpCodes.Ldarg_1);
            else
                il.Emit(OpCodes.Ldnull);
        }
        il.Emit(OpCodes.Ldstr, key);
        il.Emit(OpCodes.Ldc_I4, method.Parameters.Count);
        il.Emit(OpCodes.Newarr, module.TypeSystem.Object);
        // Each argument goes into an object array, boxed when it is a value type or generic
        // parameter. Mirror's own generated code instead writes the arguments to a NetworkWriter,
        // which its Send…Internal methods take.
        for (int i = 0; i < method.Parameters.Count; i++)
        {
            il.Emit(OpCodes.Dup);
            il.Emit(OpCodes.Ldc_I4, i);
            il.Emit(OpCodes.Ldarg, method.Parameters[i]);
            if (NeedsBox(method.Parameters[i].ParameterType))
                il.Emit(OpCodes.Box, method.Parameters[i].ParameterType);
            il.Emit(OpCodes.Stelem_Ref);
        }
        if (sender == "SendCommandInternal")
            il.Emit(OpCodes.Ldc_I4, Named(attribute, "requiresAuthority", true) ? 1 : 0);
        else if (sender == "SendRPCInternal")
            il.Emit(OpCodes.Ldc_I4, Named(attribute, "includeOwner", true) ? 1 : 0);
        il.Emit(OpCodes.Ldc_I4, Named(attribute, "channel", 0));
        il.Emit(OpCodes.Call, send);
        il.Emit(OpCodes.Ret);
    }
}
