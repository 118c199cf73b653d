using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Reflection.Metadata;
using System.Reflection.Metadata.Ecma335;
using System.Reflection.PortableExecutable;
using BRIVOVEX.Core.BIE;
using Xunit;

namespace BRIVOVEX.Tests.BIE
{
    /// <summary>
    /// The names under which each step shape saves its settings (property rows) are the ones its
    /// step reads at run time and the shape reads back when the diagram loads. The shapes are WPF
    /// controls, so their code is read from the compiled assembly rather than run.
    /// </summary>
    public class StepSettingsTests
    {
        [Theory]
        [InlineData("AuditLogStep")]
        [InlineData("StartStep")]
        [InlineData("ValidationStep")]
        [InlineData("LoopStep")]
        [InlineData("DecisionStep")]
        public void TheStepReadsTheSettingsItsShapeSaves(string step)
        {
            var strings = StringsByMethod(typeof(StepBase).Assembly.Location);
            var saved = strings["BRIVOVEX.Core.BIE.Steps." + step + "Shape.SaveStep"];
            var loaded = strings["BRIVOVEX.Core.BIE.Steps." + step + "Shape.LoadStep"];
            var read = strings["BRIVOVEX.Core.BIE.Steps." + step + ".LoadStepProperties"];

            Assert.NotEmpty(saved);
            Assert.Empty(read.Except(saved));
            Assert.Empty(saved.Except(loaded));
        }

        /// <summary>The string literals (ldstr) of every method body, by "Namespace.Type.Method".</summary>
        private static Dictionary<string, string[]> StringsByMethod(string path)
        {
            var opCodes = typeof(OpCodes).GetFields(BindingFlags.Public | BindingFlags.Static)
                .Select(f => (OpCode)f.GetValue(null)).ToDictionary(o => (ushort)o.Value);
            var result = new Dictionary<string, string[]>();
            using (var pe = new PEReader(File.OpenRead(path)))
            {
                var md = pe.GetMetadataReader();
                foreach (var typeHandle in md.TypeDefinitions)
                {
                    var type = md.GetTypeDefinition(typeHandle);
                    string typeName = md.GetString(type.Namespace) + "." + md.GetString(type.Name);
                    foreach (var methodHandle in type.GetMethods())
                    {
                        var method = md.GetMethodDefinition(methodHandle);
                        if (method.RelativeVirtualAddress == 0)
                            continue;
                        var il = pe.GetMethodBody(method.RelativeVirtualAddress).GetILBytes();
                        var literals = new List<string>();
                        for (int i = 0; i < il.Length;)
                        {
                            ushort code = il[i] == 0xFE ? (ushort)(0xFE00 | il[i + 1]) : il[i];
                            OpCode op = opCodes[code];
                            i += op.Size;
                            if (op == OpCodes.Ldstr)
                                literals.Add(md.GetUserString(MetadataTokens.UserStringHandle(BitConverter.ToInt32(il, i) & 0xFFFFFF)));
                            i += OperandSize(op, il, i);
                        }
                        result[typeName + "." + md.GetString(method.Name)] = literals.ToArray();
                    }
                }
            }
            return result;
        }

        private static int OperandSize(OpCode op, byte[] il, int at)
        {
            switch (op.OperandType)
            {
                case OperandType.InlineNone: return 0;
                case OperandType.ShortInlineBrTarget:
                case OperandType.ShortInlineI:
                case OperandType.ShortInlineVar: return 1;
                case OperandType.InlineVar: return 2;
                case OperandType.InlineI8:
                case OperandType.InlineR: return 8;
                case OperandType.InlineSwitch: return 4 + 4 * BitConverter.ToInt32(il, at);
                default: return 4;
            }
        }
    }
}
