/*
 * Checks RouterGuard's dependency-injection setup without running it, by reading the IL of
 * Bootstrapper.BuildDiContainer from the compiled assembly. The test walks that method's
 * instructions and keeps every called method's name with its first generic type argument. It then
 * replays the RegisterType, RegisterInstance, As and AsSelf calls in order to learn which services
 * are offered. Constructor signatures of the registered types, decoded by SignatureProvider into
 * Sig names, are matched against those services. The direct dependencies between registered types
 * are then searched for cycles. All type comparisons use Sig.ToString strings.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Reflection.Metadata;
using System.Reflection.Metadata.Ecma335;
using System.Reflection.PortableExecutable;
using Xunit;

namespace RouterGuard.Tests
{
    /// <summary>
    /// BuildDiContainer needs a running WPF application, so its compiled code is read instead: the
    /// type arguments of its RegisterInstance, RegisterType and As calls are what the container
    /// offers. Each registered type needs a public constructor whose parameters are all offered (or
    /// are Func, Lazy or IEnumerable of an offered type), and no type may depend on itself.
    /// </summary>
    public class BootstrapperTests
    {
        [Fact]
        public void EveryRegisteredTypeCanBeBuiltFromTheRegistrations()
        {
            // The assembly is read as metadata from the test output folder, so none of its types
            // are loaded.
            using var pe = new PEReader(File.OpenRead(Path.Combine(AppContext.BaseDirectory, "RouterGuard.dll")));
            var md = pe.GetMetadataReader();
            var provider = new SignatureProvider();
            // Only top-level types are kept, keyed by "Namespace.Name" as the provider builds it;
            // ToDictionary throws if two such names coincide.
            var types = md.TypeDefinitions.Where(h => md.GetTypeDefinition(h).GetDeclaringType().IsNil).ToDictionary(h => provider.GetTypeFromDefinition(md, h, 0).ToString(), md.GetTypeDefinition);
            // Single fails the test if BuildDiContainer is missing or overloaded.
            var buildMethod = types["RouterGuard.Bootstrapper"].GetMethods().Select(md.GetMethodDefinition).Single(m => md.GetString(m.Name) == "BuildDiContainer");

            var calls = new List<(string Method, string TypeArgument)>();
            // OpCode.Value is a short, so two-byte opcodes are negative; casting to ushort gives
            // 0xFExx, the same key that the 0xFE prefix branch below builds.
            var opCodes = typeof(OpCodes).GetFields().Select(f => (OpCode)f.GetValue(null)).ToDictionary(o => (ushort)o.Value);
            var il = pe.GetMethodBody(buildMethod.RelativeVirtualAddress).GetILReader();
            while (il.RemainingBytes > 0)
            {
                // An instruction is one opcode byte, or the 0xFE prefix followed by a second byte.
                var code = (ushort)il.ReadByte();
                var opCode = opCodes[code == 0xFE ? (ushort)(0xFE00 | il.ReadByte()) : code];
                // call, callvirt, newobj and ldftn carry a 4-byte method token; it is decoded here
                // instead of being skipped.
                if (opCode.OperandType == OperandType.InlineMethod)
                {
                    var handle = MetadataTokens.EntityHandle(il.ReadInt32());
                    var spec = handle.Kind == HandleKind.MethodSpecification ? md.GetMethodSpecification((MethodSpecificationHandle)handle) : default;
                    var method = handle.Kind == HandleKind.MethodSpecification ? spec.Method : handle;
                    // A name is recorded only for member references, which are methods from other
                    // assemblies such as the container's; RouterGuard's own methods give "". A
                    // type argument exists only for a generic instantiation, where it is the first
                    // argument, so RegisterType<Foo>() yields ("RegisterType", "RouterGuard.Foo").
                    calls.Add((method.Kind == HandleKind.MemberReference ? md.GetString(md.GetMemberReference((MemberReferenceHandle)method).Name) : "",
                        handle.Kind == HandleKind.MethodSpecification ? spec.DecodeSignature(provider, null)[0].ToString() : null));
                    continue;
                }

                // Skips the operand of every other instruction. For switch, ReadInt32 takes the
                // target count and the offset then moves 4 bytes per target, so 3 targets skip 12.
                // The default of 4 covers tokens, strings, 32-bit constants, long branches and
                // ShortInlineR.
                il.Offset += opCode.OperandType switch
                {
                    OperandType.InlineNone => 0,
                    OperandType.ShortInlineBrTarget or OperandType.ShortInlineI or OperandType.ShortInlineVar => 1,
                    OperandType.InlineVar => 2,
                    OperandType.InlineI8 or OperandType.InlineR => 8,
                    OperandType.InlineSwitch => 4 * il.ReadInt32(),
                    _ => 4
                };
            }

            // A registration offers its type, or only what As and AsSelf name when they follow it.
            var registrations = new List<(string Type, List<string> Services)>();
            // As and AsSelf attach to the most recent registration, so registrations[^1] assumes
            // one came earlier in the IL.
            foreach (var (method, typeArgument) in calls)
            {
                if (method is "RegisterType" or "RegisterInstance") registrations.Add((typeArgument, new List<string>()));
                else if (method == "As") registrations[^1].Services.Add(typeArgument);
                else if (method == "AsSelf") registrations[^1].Services.Add(registrations[^1].Type);
            }

            // Only RegisterType entries are built by the container and need constructors;
            // instances are supplied ready-made.
            var registered = calls.Where(c => c.Method == "RegisterType").Select(c => c.TypeArgument).ToList();
            // For example, RegisterType<Foo>().As<IFoo>() offers only IFoo, while a bare
            // RegisterType<Foo>() offers Foo.
            var offered = registrations.SelectMany(r => r.Services.Count == 0 ? new List<string> { r.Type } : r.Services).ToHashSet();
            // These two checks show that the IL walk actually found the registrations.
            Assert.Contains("System.Windows.Threading.Dispatcher", offered);
            Assert.True(registered.Count > 20);

            // IEnumerable is accepted for any element type. A Func or Lazy counts when its last
            // type argument resolves, so Func<String, Bar> needs only Bar.
            bool CanResolve(Sig p) => offered.Contains(p.ToString()) || p.Name == "System.Collections.Generic.IEnumerable`1"
                || ((p.Name.StartsWith("System.Func`") || p.Name == "System.Lazy`1") && CanResolve(p.Args[^1]));
            // Keeps the parameter type lists of every public constructor of each registered type.
            var constructors = registered.ToDictionary(t => t, t => types[t].GetMethods().Select(md.GetMethodDefinition)
                .Where(m => md.GetString(m.Name) == ".ctor" && m.Attributes.HasFlag(MethodAttributes.Public))
                .Select(m => m.DecodeSignature(provider, null).ParameterTypes).ToList());
            // A Func<A, T> parameter elsewhere hands A to T's constructor.
            var passedIn = constructors.Values.SelectMany(c => c).SelectMany(p => p).Where(p => p.Name.StartsWith("System.Func`"))
                .SelectMany(p => p.Args[..^1].Select(a => (Type: p.Args[^1].ToString(), Argument: a.ToString()))).ToHashSet();
            // Maps each registered type to the registered types its chosen constructor takes
            // directly.
            var dependencies = registered.ToDictionary(t => t, t =>
            {
                // A constructor is fillable when each parameter resolves or is handed to this type
                // through some Func parameter elsewhere.
                var fillable = constructors[t].Where(c => c.All(p => CanResolve(p) || passedIn.Contains((t, p.ToString())))).ToList();
                Assert.True(fillable.Count > 0, $"{t} has no constructor that the registrations can fill");
                // The longest fillable constructor is taken. Only parameters whose name equals a
                // RegisterType argument become edges, so Func, Lazy or interface-typed parameters
                // add none.
                return fillable.MaxBy(c => c.Length).Select(p => p.ToString()).Where(registered.Contains).ToList();
            });

            // A depth-first walk where each branch extends its own immutable path; meeting a type
            // already on the path fails with the chain, for example A -> B -> A.
            void AssertNoCycle(string type, ImmutableList<string> path)
            {
                Assert.False(path.Contains(type), $"Circular dependency: {string.Join(" -> ", path.Add(type))}");
                dependencies[type].ForEach(d => AssertNoCycle(d, path.Add(type)));
            }

            registered.ForEach(t => AssertNoCycle(t, ImmutableList<string>.Empty));
        }

        /// <summary>
        /// Compared only through ToString, because record equality compares the Args array by
        /// reference. ToString gives names such as
        /// System.Func`2&lt;System.String,RouterGuard.Foo&gt;.
        /// </summary>
        private record Sig(string Name, params Sig[] Args)
        {
            public override string ToString() => Args.Length == 0 ? Name : $"{Name}<{string.Join(",", Args.Select(a => a.ToString()))}>";
        }

        /// <summary>
        /// Type names from signatures, without loading the types (WPF ones cannot load here).
        /// </summary>
        private class SignatureProvider : ISignatureTypeProvider<Sig, object>
        {
            /// <summary>
            /// PrimitiveTypeCode member names such as Int32 or String match the System type names.
            /// </summary>
            public Sig GetPrimitiveType(PrimitiveTypeCode typeCode) => new("System." + typeCode);
            public Sig GetTypeFromDefinition(MetadataReader reader, TypeDefinitionHandle handle, byte rawTypeKind) => Named(reader, reader.GetTypeDefinition(handle).Namespace, reader.GetTypeDefinition(handle).Name);
            public Sig GetTypeFromReference(MetadataReader reader, TypeReferenceHandle handle, byte rawTypeKind) => Named(reader, reader.GetTypeReference(handle).Namespace, reader.GetTypeReference(handle).Name);
            public Sig GetTypeFromSpecification(MetadataReader reader, object genericContext, TypeSpecificationHandle handle, byte rawTypeKind) => reader.GetTypeSpecification(handle).DecodeSignature(this, genericContext);
            public Sig GetGenericInstantiation(Sig genericType, ImmutableArray<Sig> typeArguments) => new(genericType.Name, typeArguments.ToArray());
            public Sig GetSZArrayType(Sig elementType) => new(elementType + "[]");
            /// <summary>
            /// Every multi-dimensional array is written as [,], whatever its rank.
            /// </summary>
            public Sig GetArrayType(Sig elementType, ArrayShape shape) => new(elementType + "[,]");
            public Sig GetByReferenceType(Sig elementType) => new(elementType + "&");
            public Sig GetPointerType(Sig elementType) => new(elementType + "*");
            /// <summary>
            /// Pinning and custom modifiers are dropped, so such types compare equal to their plain
            /// form.
            /// </summary>
            public Sig GetPinnedType(Sig elementType) => elementType;
            public Sig GetModifiedType(Sig modifier, Sig unmodifiedType, bool isRequired) => unmodifiedType;
            public Sig GetGenericMethodParameter(object genericContext, int index) => new("!!" + index);
            public Sig GetGenericTypeParameter(object genericContext, int index) => new("!" + index);
            public Sig GetFunctionPointerType(MethodSignature<Sig> signature) => new("*()");

            private static Sig Named(MetadataReader reader, StringHandle nameSpace, StringHandle name) => new(reader.GetString(nameSpace) + "." + reader.GetString(name));
        }
    }
}
