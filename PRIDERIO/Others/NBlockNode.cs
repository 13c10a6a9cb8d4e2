/*
 * Holds a tree of ladder blocks and turns it into instruction-list text. Leaf nodes carry one
 * instruction in Statement, and AND, OR and MPS nodes combine their children. SimplifyNBlockTree
 * and ReduceOperationGroup reshape the tree, and DetermineMPSCandidates retypes OR nodes whose
 * branches reach outputs. GenerateSTL then walks the tree depth first, emitting one line per
 * instruction plus the stack instructions MPS, MRD, MPP, ORB and ANB. Each stack instruction
 * emitted also increments the static stepOfRung.
 */
using System.Collections.Generic;
using System.Linq;
using ZALVOVAN;
using PLCEnums;

namespace PRIDERIO.Others
{
    public class NBlockNode
    {
        public string IOName = string.Empty;
        public DeviceType NodeDeviceType;
        /// <summary>
        /// Instruction text for leaves and END_TYPE_BLOCK. A load such as LD in here is rewritten
        /// to its AND or OR form when the leaf is emitted as a later child.
        /// </summary>
        public string Statement = string.Empty;
        /// <summary>
        /// Ordered left to right, and GetChild indexes it from 1. Parent links are set only by the
        /// Add methods and SetChildren.
        /// </summary>
        public LinkedList<NBlockNode> Children = new LinkedList<NBlockNode>();

        public BlockType NodeType = BlockType.NOTHING;

        public NBlockNode()
        {
            Processed = false;
        }

        public NBlockNode(BlockType blockType, string ioName = null)
        {
            Processed = false;
            NodeType = blockType;
            IOName = !string.IsNullOrWhiteSpace(ioName) ? ioName : string.Empty;
        }

        public bool Negated
        {
            get { return NodeDeviceType.Negated(); }
        }

        public NBlockNode Parent;

        /// <summary>
        /// Counts stack instructions across every tree, not per node. This class only ever
        /// increments it, so a caller that wants a per-rung count has to reset it.
        /// </summary>
        public static int stepOfRung = 0;

        public int NumberOfChildren
        {
            get { return Children.Count; }
        }

        /// <summary>
        /// Adopts the given list itself rather than a copy, so later changes to that list change
        /// this node's children. The nodes are not removed from any former parent.
        /// </summary>
        public void SetChildren(LinkedList<NBlockNode> newChildren)
        {
            Children = newChildren;
            foreach (var c in newChildren)
            {
                c.Parent = this;
            }
        }

        public void AddChildFirst(NBlockNode childNode)
        {
            childNode.Parent = this;
            Children.AddFirst(childNode);
        }

        public void AddChildLast(NBlockNode childNode)
        {
            childNode.Parent = this;
            Children.AddLast(childNode);
        }

        /// <summary>
        /// When child is not among this node's children, newChild is appended to child's own
        /// children instead and becomes a grandchild of this node.
        /// </summary>
        public void AddChildAfter(NBlockNode child, NBlockNode newChild)
        {
            var node = Children.Find(child);
            if (node != null)
            {
                newChild.Parent = this;
                Children.AddAfter(node, newChild);
            }
            else
            {
                child.AddChildLast(newChild);
            }
        }

        /// <summary>
        /// The removed node keeps its Parent reference.
        /// </summary>
        public void RemoveChild(NBlockNode nodeToRemove)
        {
            Children.Remove(nodeToRemove);
        }

        /// <summary>
        /// Indexing starts at 1: GetChild(1) is the first child, and 0, negative values or values
        /// past the count give null.
        /// </summary>
        public NBlockNode GetChild(int i)
        {
            if (NumberOfChildren >= i && i >= 1)
            {
                return Children.ElementAt(i - 1);
            }
            return null;
        }

        /// <summary>
        /// Simplifies the children first. Then each child that is neither an input nor an output is
        /// removed if it has no children, or replaced by its only child if it has one. Indices are
        /// collected before anything changes. A replacement inserts the grandchild after the child
        /// and then removes the child, so positions stay valid, and removals run from the highest
        /// index down. Example: [LD A, empty AND, OR holding only B] becomes [LD A, empty AND, B]
        /// and then [LD A, B].
        /// </summary>
        public void SimplifyNBlockTree()
        {
            List<int> childrenForRemove = new List<int>();

            List<int> childrenForCopies = new List<int>();
            List<NBlockNode> copiesOfchildGrandChildren = new List<NBlockNode>();
            if (NumberOfChildren > 0)
            {
                for (int idx = 1; idx <= NumberOfChildren; ++idx)
                {
                    var child = GetChild(idx);
                    child.SimplifyNBlockTree();
                    if (!child.NodeType.IsInput() && !child.NodeType.IsOutput())
                    {
                        switch (child.NumberOfChildren)
                        {
                            case 0:
                                childrenForRemove.Add(idx);
                                break;
                            case 1:
                                copiesOfchildGrandChildren.Add(child.GetChild(1));
                                childrenForCopies.Add(idx);
                                break;
                        }
                    }
                }
            }

            for (int cpIdx = 0; cpIdx < copiesOfchildGrandChildren.Count; ++cpIdx)
            {
                var atThisChild = GetChild(childrenForCopies[cpIdx]);
                AddChildAfter(atThisChild, copiesOfchildGrandChildren[cpIdx]);
                RemoveChild(atThisChild);
            }

            for (int chIdx = childrenForRemove.Count - 1; chIdx >= 0; --chIdx)
            {
                RemoveChild(GetChild(childrenForRemove[chIdx]));
            }
        }

        /// <summary>
        /// Flattens nested groups of the same kind: an AND child of an AND node, or an OR child of
        /// an OR node, has its children moved into this node right after it and is then removed.
        /// The grandchildren are inserted from last to first, which keeps their order. Because they
        /// land after the child, its recorded index stays correct, and the growing loop visits them
        /// too. Example: AND[X, AND[p, q], Y] becomes AND[X, AND, p, q, Y] and then AND[X, p, q,
        /// Y].
        /// </summary>
        public void ReduceOperationGroup()
        {
            List<int> childrenForRemove = new List<int>();
            if (NumberOfChildren > 0)
            {
                for (int idx = 1; idx <= NumberOfChildren; ++idx)
                {
                    var child = GetChild(idx);
                    child.ReduceOperationGroup();

                    if (child.NodeType == NodeType)
                    {
                        if (child.NodeType == BlockType.OR_BLOCK || child.NodeType == BlockType.AND_BLOCK)
                        {
                            for (int jdx = child.NumberOfChildren; jdx >= 1; --jdx)
                            {
                                AddChildAfter(child, child.GetChild(jdx));
                            }
                            childrenForRemove.Add(idx);
                        }
                    }
                }
            }

            for (int idx = childrenForRemove.Count - 1; idx >= 0; --idx)
            {
                RemoveChild(GetChild(childrenForRemove[idx]));
            }
        }

        /// <summary>
        /// Converts the children first. An OR node then becomes an MPS node when any of its
        /// children has an output below it, such as OR[AND[LD X, OUT Y], AND[LD Z, OUT W]].
        /// </summary>
        public void DetermineMPSCandidates()
        {
            for (int idx = 1; idx <= NumberOfChildren; ++idx)
            {
                GetChild(idx).DetermineMPSCandidates();
            }

            if (NodeType != BlockType.OR_BLOCK)
            {
                return;
            }

            for (int idx = 1; idx <= NumberOfChildren; ++idx)
            {
                if (GetChild(idx).have_output_in_descendant())
                {
                    NodeType = BlockType.MPS_BLOCK;
                }
            }
        }

        /// <summary>
        /// Passing false returns the text cached by the last call without walking the tree, and
        /// that cache starts empty. Leaf types return Statement without a line break, because
        /// parents add one when they use child.Statement. Group types return text in which every
        /// line already ends with \r\n.
        /// </summary>
        public string GenerateSTL(bool requireRecreateSTL = true)
        {
            if (!requireRecreateSTL)
            {
                return _stl_expr;
            }

            switch (NodeType)
            {
                case BlockType.END_TYPE_BLOCK:
                    _stl_expr = add_next_line_return(Statement);
                    break;
                case BlockType.AND_BLOCK:
                    _stl_expr = get_children_expr_of_and();
                    break;
                case BlockType.OR_BLOCK:
                    _stl_expr = get_children_expr_of_or();
                    break;
                case BlockType.INPUT_BLOCK:
                case BlockType.OUTPUT_BLOCK:
                case BlockType.APPINS_BLOCK:
                case BlockType.INCMP_BLOCK:
                    _stl_expr = get_child_expr();
                    break;
                case BlockType.MPS_BLOCK:
                    _stl_expr = get_children_expr_of_mps();
                    break;
                default:
                    _stl_expr = string.Empty;
                    break;
            }
            return _stl_expr;
        }

        /// <summary>
        /// Example: MPS[AND[LD X, OUT Y], AND[LD Z, OUT W]] gives MPS, the first branch, MPP, then
        /// the second branch, and adds 2 to stepOfRung. Each branch is its load turned into an AND
        /// form by the nested AND node, followed by its output.
        /// </summary>
        private string get_children_expr_of_mps()
        {
            string expr = string.Empty;
            bool haveMPS = false;
            for (int idx = 1; idx <= NumberOfChildren; ++idx)
            {
                var child = GetChild(idx);
                string childExpr = child.GenerateSTL();

                if (idx == 1)
                {
                    expr += get_first_child_expr_mps(ref haveMPS, child, childExpr);
                }

                else
                {
                    expr += get_other_child_expr_mps(ref haveMPS, idx, child, childExpr);
                }
            }
            return expr;
        }

        /// <summary>
        /// haveMPS is shared across siblings by ref. Once an earlier child has pushed, this child
        /// first emits MRD, or MPP if it is the last child. If nothing has pushed yet, an input or
        /// group child that is not last pushes with MPS, and the last child never pushes.
        /// </summary>
        private string get_other_child_expr_mps(ref bool haveMPS, int childIndex, NBlockNode child, string childExpr)
        {
            string expr = string.Empty;
            if (haveMPS)
            {
                if (childIndex < NumberOfChildren)
                {
                    expr += add_next_line_return("MRD");
                    ++stepOfRung;
                }

                else if (childIndex == NumberOfChildren)
                {
                    expr += add_next_line_return("MPP");
                    ++stepOfRung;
                }
            }
            // An input here continues the branch as the OR form of its load.
            if (is_input(child.NodeType))
            {
                if (!haveMPS && childIndex < NumberOfChildren)
                {
                    expr += add_next_line_return("MPS");
                    ++stepOfRung;
                    haveMPS = true;
                }
                expr += add_next_line_return(change_load_to_or(child.Statement));
                return expr;
            }

            if (is_output(child.NodeType))
            {
                expr += add_next_line_return(child.Statement);
                return expr;
            }

            //type of MPS block
            if (!haveMPS && childIndex < NumberOfChildren)
            {
                expr += add_next_line_return("MPS");
                ++stepOfRung;
                haveMPS = true;
            }
            expr += childExpr;
            // A group whose branch reaches no output is merged with ORB, and a group that reaches
            // an output is not.
            if (!child.have_output_in_descendant())
            {
                expr += add_next_line_return("ORB");
                ++stepOfRung;
            }

            return expr;
        }

        /// <summary>
        /// An input or group first child opens the stack with MPS. An output first child emits only
        /// its statement and leaves haveMPS false, so the next input or group child that is not
        /// last does the push instead.
        /// </summary>
        private string get_first_child_expr_mps(ref bool haveMPS, NBlockNode child, string childExpr)
        {
            string expr = string.Empty;
            if (is_input(child.NodeType))
            {
                expr += add_next_line_return("MPS");
                ++stepOfRung;
                expr += add_next_line_return(child.Statement);
                haveMPS = true;
                return expr;
            }

            if (is_output(child.NodeType))
            {
                expr += add_next_line_return(child.Statement);
                return expr;
            }

            expr += add_next_line_return("MPS");
            ++stepOfRung;
            expr += childExpr;
            haveMPS = true;
            return expr;
        }

        private string get_child_expr()
        {
            return Statement;
        }

        /// <summary>
        /// Example: OR[LD X0, LD X1, AND[LD X2, LD X3]] gives LD X0, the OR form of LD X1, LD X2,
        /// the AND form of LD X3, and then ORB, adding 1 to stepOfRung.
        /// </summary>
        private string get_children_expr_of_or()
        {
            string expr = string.Empty;
            for (int idx = 1; idx <= NumberOfChildren; ++idx)
            {
                var child = GetChild(idx);
                string childExpr = child.GenerateSTL();

                if (idx == 1)
                {
                    expr += get_first_child_expr_or(child, childExpr);
                }

                else
                {
                    expr += get_other_child_expr_or(child, childExpr);
                }
            }
            return expr;
        }

        private string get_other_child_expr_or(NBlockNode child, string childExpr)
        {
            if (is_input(child.NodeType))
            {
                return add_next_line_return(change_load_to_or(child.Statement));
            }

            if (is_output(child.NodeType))
            {
                return add_next_line_return(child.Statement);
            }

            //type of OR block
            string expr = childExpr;
            if (!child.have_output_in_descendant())
            {
                expr += add_next_line_return("ORB");
                ++stepOfRung;
            }

            return expr;
        }

        /// <summary>
        /// The first child keeps its load unchanged, and only later siblings are rewritten to OR
        /// forms.
        /// </summary>
        private string get_first_child_expr_or(NBlockNode child, string childExpr)
        {
            if (is_input(child.NodeType) || is_output(child.NodeType))
            {
                return add_next_line_return(child.Statement);
            }
            return childExpr;
        }

        /// <summary>
        /// haveOutput looks only at direct children. Both flags are computed once before the loop,
        /// and they only affect how the first child is emitted.
        /// </summary>
        private string get_children_expr_of_and()
        {
            string expr = string.Empty;

            bool haveOutput = has_output_children();
            bool parentIsMPS = parent_is_mps();
            for (int idx = 1; idx <= NumberOfChildren; ++idx)
            {
                var child = GetChild(idx);
                string childExpr = child.GenerateSTL();
                if (idx == 1)
                {
                    expr += get_first_child_expr_and(haveOutput, parentIsMPS, child, childExpr);
                }

                else
                {
                    expr += get_other_child_expr_and(idx, child, childExpr);
                }
            }
            return expr;
        }

        /// <summary>
        /// Later inputs become AND forms. A group child is closed with ANB unless it reaches an
        /// output and is also the last child. A middle child that reaches an output still gets ANB.
        /// </summary>
        private string get_other_child_expr_and(int childIndex, NBlockNode child, string childExpr)
        {
            if (is_input(child.NodeType))
            {
                return add_next_line_return(change_load_to_and(child.Statement));
            }

            if (is_output(child.NodeType))
            {
                return add_next_line_return(child.Statement);
            }

            //type of and block
            string expr = childExpr;
            //we omit ANB command if the last AND child has output
            if (!child.have_output_in_descendant() || child.have_output_in_descendant() && childIndex != NumberOfChildren)
            {
                expr += add_next_line_return("ANB");
                ++stepOfRung;
            }

            return expr;
        }

        /// <summary>
        /// A plain AND block, with no direct output and no MPS parent, emits its first input as a
        /// load and its first group without ANB, as in the OR example. When an output is among the
        /// children or the parent is MPS, the first input stays a load only if this AND node is the
        /// root; otherwise it becomes an AND form that continues the stack branch. A first group
        /// likewise gets ANB unless this node is the root.
        /// </summary>
        private string get_first_child_expr_and(bool haveOutput, bool parentIsMPS, NBlockNode child, string childExpr)
        {
            string expr = string.Empty;

            if (is_input(child.NodeType) && (haveOutput || parentIsMPS))
            {
                if (parent_not_have_parent(child))
                {
                    expr += add_next_line_return(child.Statement);
                }
                else
                {
                    expr += add_next_line_return(change_load_to_and(child.Statement));
                }
                return expr;
            }

            if (is_output(child.NodeType) || is_input(child.NodeType))
            {
                expr += add_next_line_return(child.Statement);
                return expr;
            }

            expr += childExpr;

            if (!haveOutput && !parentIsMPS)
            {
                return expr;
            }

            if (!parent_not_have_parent(child))
            {
                expr += add_next_line_return("ANB");
                ++stepOfRung;
            }

            return expr;
        }

        /// <summary>
        /// True when the node's parent has no parent of its own. Callers pass a child, so this asks
        /// whether the current node is the tree's root.
        /// </summary>
        private static bool parent_not_have_parent(NBlockNode node)
        {
            return node.Parent != null && node.Parent.Parent == null;
        }

        private bool parent_is_mps()
        {
            return Parent != null && Parent.NodeType == BlockType.MPS_BLOCK;
        }

        /// <summary>
        /// Checks direct children only, so outputs deeper down are not seen.
        /// </summary>
        private bool has_output_children()
        {
            return Children.Any(child => is_output(child.NodeType));
        }

        /// <summary>
        /// Same sets as BlockExtension.IsInput and IsOutput.
        /// </summary>
        private static bool is_input(BlockType blockType)
        {
            return blockType == BlockType.INPUT_BLOCK || blockType == BlockType.INCMP_BLOCK;
        }

        private static bool is_output(BlockType blockType)
        {
            return blockType == BlockType.OUTPUT_BLOCK ||
                       blockType == BlockType.APPINS_BLOCK;
        }

        private static string add_next_line_return(string expression)
        {
            return expression + "\r\n";
        }

        /// <summary>
        /// Output and APPINS leaves count. AND, OR and MPS groups search their whole subtree.
        /// Inputs, END_TYPE_BLOCK and every other type count as not reaching an output.
        /// </summary>
        private bool have_output_in_descendant()
        {
            switch (NodeType)
            {
                case BlockType.OUTPUT_BLOCK:
                    case BlockType.APPINS_BLOCK:
                        return true;
                    case BlockType.OR_BLOCK:
                    case BlockType.AND_BLOCK:
                    case BlockType.MPS_BLOCK:
                        return Children.Any(child => child.have_output_in_descendant());
                default:
                    return false;
            }
        }

        public bool Processed { get; set; }

        public void ResetProcessedFlags()
        {
            Processed = false;
            foreach (var c in Children)
            {
                c.ResetProcessedFlags();
            }
        }

        /// <summary>
        /// Follows first children only while they are unprocessed and returns the deepest such
        /// node. Returns null when this node is already Processed. Example: an unprocessed root
        /// whose first child is processed is returned itself, even if later children are
        /// unprocessed.
        /// </summary>
        public NBlockNode GetLeftMostNotProcessedNode()
        {
            NBlockNode node = this;
            while (!node.Processed)
            {
                NBlockNode leftMost = node.Children.FirstOrDefault();
                if(leftMost != null && !leftMost.Processed)
                {
                    node = leftMost;
                }
                else
                {
                    return node;
                }
            }
            return null;
        }
        /// <summary>
        /// If ExtractSignFromInlineComparison yields a sign for the function name, the instruction
        /// is treated as an inline comparison. Any exception there is swallowed and leaves the sign
        /// empty, so the name is handled as a contact. Contacts map LD, LDI, LDF and LDP to AND,
        /// ANI, ANDF and ANDP, and other names pass through unchanged.
        /// </summary>
        private static string change_load_to_and(string instructionString)
        {
            string funName = PLCUtilities.GetFunctionName(instructionString);

            string sign = string.Empty;
            try
            {
                sign = PLCUtilities.ExtractSignFromInlineComparison(funName);
            }
            catch
            { }

            var insType = PLCUtilities.GetInstructionType(funName);
            instructionString = (sign != string.Empty) ? change_and_inline_cmp(instructionString, sign, insType) : change_and_contact(instructionString, funName);
            return instructionString;
        }

        private static string change_and_contact(string instructionString, string commandName)
        {
            switch (commandName)
            {
                case "LD":
                    return PLCUtilities.ModifyInstructionWithFunctionName(instructionString, "AND");
                case "LDI":
                    return PLCUtilities.ModifyInstructionWithFunctionName(instructionString, "ANI");
                case "LDF":
                    return PLCUtilities.ModifyInstructionWithFunctionName(instructionString, "ANDF");
                case "LDP":
                    return PLCUtilities.ModifyInstructionWithFunctionName(instructionString, "ANDP");
                default:
                    return instructionString;
            }
        }

        /// <summary>
        /// 16-bit comparisons get AND plus the sign, and 32-bit ones get DAND plus the sign. Other
        /// instruction types keep their original text.
        /// </summary>
        private static string change_and_inline_cmp(string instructionString, string signOfComparison, InstructionType insType)
        {
            switch (insType)
            {
                case InstructionType.WORD_16:
                case InstructionType.WORD_OP_16:
                    instructionString = PLCUtilities.ModifyInstructionWithFunctionName(instructionString, "AND" + signOfComparison);
                    break;
                case InstructionType.DWORD_32:
                case InstructionType.DWORD_OP_32:
                    instructionString = PLCUtilities.ModifyInstructionWithFunctionName(instructionString, "DAND" + signOfComparison);
                    break;
            }
            return instructionString;
        }


        /// <summary>
        /// Mirrors change_load_to_and, with OR, ORI, ORF and ORP for contacts and OR or DOR
        /// prefixes for comparisons.
        /// </summary>
        private string change_load_to_or(string instructionString)
        {
            string funName = PLCUtilities.GetFunctionName(instructionString);

            string sign = string.Empty;
            try
            {
                sign = PLCUtilities.ExtractSignFromInlineComparison(funName);
            }
            catch
            { }

            var insType = PLCUtilities.GetInstructionType(funName);
            instructionString = (sign != string.Empty) ? change_or_inline_cmp(instructionString, sign, insType) : change_or_contact(instructionString, funName);
            return instructionString;
        }

        private static string change_or_contact(string instructionString, string commandName)
        {
            switch (commandName)
            {
                case "LD":
                    return PLCUtilities.ModifyInstructionWithFunctionName(instructionString, "OR");
                case "LDI":
                    return PLCUtilities.ModifyInstructionWithFunctionName(instructionString, "ORI");
                case "LDF":
                    return PLCUtilities.ModifyInstructionWithFunctionName(instructionString, "ORF");
                case "LDP":
                    return PLCUtilities.ModifyInstructionWithFunctionName(instructionString, "ORP");
                default:
                    return instructionString;
            }
        }

        private static string change_or_inline_cmp(string instructionString, string signOfComparison, InstructionType insType)
        {
            switch (insType)
            {
                case InstructionType.WORD_16:
                case InstructionType.WORD_OP_16:
                    instructionString = PLCUtilities.ModifyInstructionWithFunctionName(instructionString, "OR" + signOfComparison);
                    break;
                case InstructionType.DWORD_32:
                case InstructionType.DWORD_OP_32:
                    instructionString = PLCUtilities.ModifyInstructionWithFunctionName(instructionString, "DOR" + signOfComparison);
                    break;
            }
            return instructionString;
        }

        /// <summary>
        /// Cache behind GenerateSTL(false). Each full generation overwrites it at every node it
        /// visits.
        /// </summary>
        private string _stl_expr = string.Empty;
    }
}
