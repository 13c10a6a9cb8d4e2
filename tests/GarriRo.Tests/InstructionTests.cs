/*
 * Checks the Instruction parser and PLCUtilities. Parsed text is upper-cased and tab-separated,
 * and each instruction reports its step count and a code string, checked here only by its start
 * and length. Invalid text throws with the faulty part named in the message. Operand kinds and
 * numeric ranges are enforced per device. Kn bit groups and V/Z index registers parse as operands
 * with their own limits. PLCUtilities sorts instruction names into device kinds.
 */
using System;
using Xunit;
using ZALVOVAN;

namespace GarriRo.Tests
{
    public class InstructionTests
    {
        [Theory]
        [InlineData("ld x0", "LD\tX0", 2, "20000400")]
        [InlineData("ANI M10", "ANI\tM10", 2, "2300180A")]
        [InlineData("OUT Y0", "OUT\tY0", 2, "26000C00")]
        [InlineData("SET S0", "SET\tS0", 2, "27000000")]
        [InlineData("MOV K5 D0", "MOV\tK5\tD0", 5, "00288005800086008638")]
        [InlineData("DMOV K100000 D10", "DMOV\tK100000\tD10", 9, "1028")]
        [InlineData("ADD D0 D1 D2", "ADD\tD0\tD1\tD2", 7, "0038")]
        [InlineData("LD= D0 K5", "LD=\tD0\tK5", 5, "01D0")]
        [InlineData("TMR T0 K10", "TMR\tT0\tK10", 5, "00D0")]
        [InlineData("CNT C0 K5", "CNT\tC0\tK5", 5, "00D2")]
        [InlineData("P0", "P0", 1, "4000")]
        [InlineData("I001", "I001", 1, "3001")]
        [InlineData("END", "END", 1, "000F")]
        [InlineData("IRET", "IRET", 1, "0016")]
        public void Instruction_gives_canonical_text_steps_and_code(string text, string canonical, int steps, string codeStart)
        {
            var instruction = new Instruction(text);

            // "ld x0" becomes "LD\tX0": the name and operands are upper-cased and joined with
            // tabs.
            Assert.Equal(canonical, instruction.InstructionString);
            Assert.Equal(steps, instruction.Steps);
            Assert.StartsWith(codeStart, instruction.GetCode());
        }

        [Theory]
        [InlineData("LD Q1", "Q1")]
        [InlineData("MOV K5", "Number of operands")]
        [InlineData("OUT X0", "X0")]
        [InlineData("FOO D0", "FOO")]
        [InlineData("", "empty")]
        [InlineData("OUT Y0 Y1", "Number of operands")]
        [InlineData("Q", "Q")]
        public void Invalid_instruction_throws_naming_the_fault(string text, string named)
        {
            // Record.Exception gives null when nothing is thrown. The named part is searched in
            // the inner exception's message too, so it may be raised at either level.
            var e = Record.Exception(() => new Instruction(text));

            Assert.NotNull(e);
            Assert.Contains(named, e.Message + (e.InnerException?.Message ?? ""));
        }
    
        [Theory]
        [InlineData("LD X377", true)]
        [InlineData("LD X8", false)]
        [InlineData("LD M8191", true)]
        [InlineData("LD M8192", false)]
        [InlineData("OUT T511", false)]
        [InlineData("LD T512", false)]
        [InlineData("TMR T0 K32767", true)]
        [InlineData("TMR T0 K32768", false)]
        [InlineData("CNT C199 K5", true)]
        [InlineData("CNT C200 K5", false)]
        [InlineData("DCNT C200 K5", true)]
        [InlineData("DTMR T0 K5", false)]
        [InlineData("DIV D0 K0 D1", false)]
        [InlineData("FMOV K0 D0 K513", false)]
        [InlineData("BON D0 M0 D20", true)]
        public void Operand_kinds_and_ranges_are_checked(string text, bool valid)
        {
            // Valid means the constructor throws nothing. The cases sit on range edges: M8191
            // passes and M8192 fails, K32767 passes and K32768 fails, and C200 is refused for CNT
            // but taken by DCNT.
            var e = Record.Exception(() => new Instruction(text));

            Assert.Equal(valid, e == null);
        }

        [Theory]
        [InlineData("MOV K4X0 D0", "MOV\tK4X0\tD0")]
        [InlineData("MOV K5 K2Y10", "MOV\tK5\tK2Y10")]
        [InlineData("MOV K5 V0", "MOV\tK5\tV0")]
        [InlineData("INC Z3", "INC\tZ3")]
        public void Kn_groups_and_index_registers_are_operands(string text, string canonical)
        {
            var instruction = new Instruction(text);

            // Kn groups and V/Z registers keep their prefix in the canonical text, as in K4X0.
            Assert.Equal(canonical, instruction.InstructionString);
            Assert.NotEmpty(instruction.GetCode());
        }

        [Fact]
        public void Kn_and_index_forms_keep_their_rules()
        {
            // A bit group of inputs is read only, a Kn count stops at 8, a modified operand is
            // parsed but takes no part in a word operation.
            Assert.ThrowsAny<Exception>(() => new Instruction("MOV D0 K4X0"));
            Assert.ThrowsAny<Exception>(() => new Instruction("MOV K9Y0 D0"));
            Assert.ThrowsAny<Exception>(() => new Instruction("MOV K5 V8"));
            // "d10z2" parses as one D10Z2 operand of kind VZ, yet the MOV below refuses it.
            Assert.Equal(PLCEnums.IOType.VZ, new GeneralIOInfo("d10z2").GetIOType());
            Assert.Equal("D10Z2", new GeneralIOInfo("d10z2").GetIOName());
            Assert.ThrowsAny<Exception>(() => new Instruction("MOV D10Z2 D0"));
            Assert.StartsWith("9", IOCodeGenerator.CreateIOCodeGenerator("V1", false).GenerateCode());
        }

        [Theory]
        [InlineData("MOV K1 D0", 5, "0028", 20)]
        [InlineData("MOVP K1 D0", 5, "0029", 20)]
        [InlineData("DMOV K1 D0", 9, "1028", 36)]
        [InlineData("DMOVP K1 D0", 9, "1029", 36)]
        [InlineData("DAND= D0 K1", 9, "11E0", 36)]
        public void Word_double_and_pulse_forms_set_code_and_steps(string text, int steps, string functionCode, int codeLength)
        {
            var instruction = new Instruction(text);

            Assert.Equal(steps, instruction.Steps);
            Assert.StartsWith(functionCode, instruction.GetCode());
            // In these rows the code string holds four characters per step, so 5 steps give 20
            // characters and 9 give 36. The P suffix and the D prefix each change the function
            // code.
            Assert.Equal(codeLength, instruction.GetCode().Length);
        }

        [Theory]
        [InlineData("LD X0", PLCEnums.DeviceType.Contact, 2)]
        [InlineData("LDI X0", PLCEnums.DeviceType.Negation, 2)]
        [InlineData("LDP X0", PLCEnums.DeviceType.RisingInput, 3)]
        [InlineData("ORF X0", PLCEnums.DeviceType.FallingInput, 3)]
        [InlineData("OUT Y0", PLCEnums.DeviceType.Coil, 2)]
        [InlineData("RST D0", PLCEnums.DeviceType.Functions, 2)]
        [InlineData("MOV K1 D0", PLCEnums.DeviceType.Functions, 5)]
        [InlineData("OR<> D0 K1", PLCEnums.DeviceType.InlineOperation, 5)]
        [InlineData("MPS", PLCEnums.DeviceType.BlockOrPulse, 1)]
        [InlineData("FASTEND", PLCEnums.DeviceType.FastEnd, 1)]
        [InlineData("SRET", PLCEnums.DeviceType.RETIRET, 1)]
        public void Basic_and_application_instructions_dispatch_by_name(string text, PLCEnums.DeviceType kind, int steps)
        {
            // GetDeviceType reads the full instruction text. GetInstructionType gives Word for
            // every row here, including bit contacts and MPS.
            Assert.Equal(kind, PLCUtilities.GetDeviceType(text));
            Assert.True(PLCUtilities.ValidateFunctionName(text));
            Assert.Equal(PLCEnums.InstructionType.Word, PLCUtilities.GetInstructionType(text));
            Assert.Equal(steps, new Instruction(text).Steps);
        }
    }
}
