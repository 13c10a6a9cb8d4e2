using System;

namespace PLCEnums
{
    /// <summary>
    /// Device kinds as bit flags. One bit per kind, so an operand check is a mask test against a
    /// set of kinds (see OperandIOTypes). The values are written into project and clipboard files
    /// as numbers, so they must not change.
    /// </summary>
    [Flags]
    public enum IOType
    {
        Undefined = 0,
        None = Undefined,
        Unknown = Undefined,

        S = 1 << 0,
        X = 1 << 1,
        Y = 1 << 2,
        T = 1 << 3,
        C = 1 << 4,
        CDword = 1 << 5,
        M = 1 << 6,
        SM = 1 << 7,
        N = 1 << 8,
        K = 1 << 9,
        D = 1 << 10,
        V = 1 << 11,
        Z = 1 << 12,
        I = 1 << 13,
        P = 1 << 14,
        H = 1 << 15,
        KnX = 1 << 16,
        KnY = 1 << 17,
        KnM = 1 << 18,
        KnS = 1 << 19,
        VZ = 1 << 20,
        A = 1 << 21,
        F = 1 << 22,
        G = 1 << 23,
        KnAF = 1 << 24,
        KnSM = 1 << 25,
        KnG = 1 << 26,
        // No parser gives a word-bit operand; the flag only keeps the kind apart.
        WordBit = 1 << 27,

        // Bit groups of A and F devices share one code kind.
        KnA = KnAF,
        KnF = KnAF,

        // Pointer labels: I is an interrupt entry, P a subroutine entry.
        Input = I,
        Output = P,
        Ptr = P,

        // Areas, the same masks as Operand.is_bit_input and Operand.is_register.
        ContactArea = S | X | Y | T | C | CDword | M | SM | A | F | G,
        RegisterArea = D | V | Z,

        // Names used by the instruction manual.
        TimerT = T,
        CounterC = C | CDword,
        Word = D,
        IndexRegister = V | Z,
        DigitInputX = KnX,
        DigitOutput = KnY | KnM | KnS | KnSM | KnG,
        VariableConstant = K | H,
        DirectInputX = X,
        DirectOutputY = Y,
        IntermediateR = M,
        SpecialAuxM = SM,
        LatchL = A,
        StepS = S
    }

    /// <summary>
    /// Instruction forms as bit flags: the plain word form, the D (32-bit) form and their P
    /// (pulse) forms. PLCUtilities.GetInstructionType gives one of the four forms; the other names
    /// are the same forms as the callers call them, and the masks are the forms an instruction
    /// class allows.
    /// </summary>
    [Flags]
    public enum InstructionType
    {
        Undefined = 0,
        None = Undefined,

        Word = 1 << 0,
        DWord = 1 << 1,
        WordPulse = 1 << 2,
        DWordPulse = 1 << 3,

        Single = Word,
        Double = DWord,
        Pulse = WordPulse,
        PulseDouble = DWordPulse,
        Normal_Counter = Word,

        Rst = Word,
        DMov = DWord,
        Sqr = WordPulse,
        DSum = DWordPulse,

        WORD_16 = Word,
        WORD_OP_16 = WordPulse,
        DWORD_32 = DWord,
        DWORD_OP_32 = DWordPulse,

        LdSignedInteger = Word,
        LdSigned32bitInteger = WordPulse,
        LdFloat = DWord,
        LdDouble = DWordPulse,

        DInline = DWord,
        DCompare = DWordPulse,
        Word_OUT = Word,
        Word_IN = WordPulse,

        Wd_command = Word | DWord | WordPulse | DWordPulse,
        BlockX_Register = Word | DWord | WordPulse | DWordPulse,
        Wordcontact = Word | DWord,
        Wd_command_16bit = Word | WordPulse,
        BasicStepFunction = Word | WordPulse,
        Application = Word,
        BasicInstruction = Word
    }

    /// <summary>
    /// The kind of a ladder cell. The files name one kind under several names; names of one kind
    /// share its value. The values are written into project files as numbers.
    /// </summary>
    public enum DeviceType
    {
        Null = 0,
        NONE = Null,
        Empty = Null,

        HLink = 1,
        HorizontalLink = HLink,
        SingleShotUp = HLink,

        Vertical_Link = 2,

        Contact = 3,
        Load = Contact,
        LOAD_CONTACT = Contact,
        A = Contact,
        Input = Contact,
        NByteRegister = Contact,
        DeviceInSeries = Contact,

        Negation = 4,
        LoadInverse = Negation,
        LOAD_INVERT = Negation,
        B = Negation,
        LabelJumping = Negation,
        X = Negation,
        DeviceInParallel = Negation,

        RisingInput = 5,
        LOAD_RISING = RisingInput,
        AndLoad = RisingInput,
        Op_reg = RisingInput,
        StepLabelJumping = RisingInput,
        Y = RisingInput,

        FallingInput = 6,
        LOAD_FALLING = FallingInput,
        AndLoadInverse = FallingInput,
        Op_reg_mem = FallingInput,
        MarkJumping = FallingInput,
        Z = FallingInput,

        Coil = 7,
        Out = Coil,
        OutCoil = Coil,
        OutputCoil = Coil,
        OUT = Coil,

        Functions = 8,
        Op_inst = Functions,
        AppIns = Functions,
        APPINS = Functions,
        Operation = Functions,
        MultipleCoil = Functions,

        InlineOperation = 9,
        Instruction = InlineOperation,
        Interrupt = InlineOperation,
        InlineComparison = InlineOperation,
        INLINE_OP = InlineOperation,
        InlineContact = InlineOperation,

        // Stack and block operations (ANB, ORB, MPS, MRD, MPP).
        BlockOrPulse = 10,
        None = BlockOrPulse,

        End = 11,
        END = End,
        INCMP = End,

        FastEnd = 12,
        MultipleEnd = FastEnd,
        JMPEND = FastEnd,
        OUTP = FastEnd,

        RETIRET = 13,
        Stop = RETIRET,
        RIGHTCURLY = RETIRET,
        OUT_INV = RETIRET
    }
}
