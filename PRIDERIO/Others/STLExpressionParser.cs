/*
 * Parses a multi-line statement list into a tree of NBlockNode objects rooted at an OUT_BLOCK. The
 * constructor splits the text into non-empty lines. Parse reads those lines from last to first and
 * classifies each by its first word's device type. The helpers attach new nodes with AddChildFirst
 * and return the node that becomes the new cursor. The cursor, currentNode, moves down into newly
 * created blocks and, for load commands, back up toward the root.
 */
using System;
using ZALVOVAN;

namespace PRIDERIO.Others
{
    class STLExpressionParser
    {
        /// <summary>
        /// Split on CR and LF with empty entries removed, so CRLF pairs leave no blank entries.
        /// Lines that contain only spaces are still kept.
        /// </summary>
        private string[] statements;

        public STLExpressionParser(string STLExpr)
        {
            if (!string.IsNullOrWhiteSpace(STLExpr))
            {
                statements = STLExpr.Split(new string[] { "\r", "\n" }, StringSplitOptions.RemoveEmptyEntries);
            }
            else
            {
                // Null, empty or whitespace-only input throws here, so a parser with no statements
                // is never created.
                throw new NullReferenceException("STL expression is null or empty.");
            }
        }

        public NBlockNode Parse()
        {
            NBlockNode rootNode = new NBlockNode(BlockType.OUT_BLOCK, null);
            NBlockNode currentNode = rootNode;

            
            // Iterating backwards means output lines, which come after their inputs, are reached
            // before those inputs, so inputs are attached beneath the output blocks already built.
            for (int idx = statements.Length-1; idx >= 0; idx--)
            {
                string[] instructionWords = PLCUtilities.GetInstructionWords(statements[idx]);

                string varName = string.Empty;
                // The first word is the command and the second, if any, is the operand name. With
                // no second word, varName stays empty.
                string command = instructionWords[0];
                string instructionString = statements[idx];
                PLCEnums.DeviceType commandType = PLCUtilities.GetDeviceType(command);

                if(instructionWords.Length > 1)
                {
                    varName = instructionWords[1];
                }

                switch(commandType)
                {
                    // Inline comparisons are attached like inputs, but as an INCMP_BLOCK node.
                    case PLCEnums.DeviceType.InlineComparison:
                        NBlockNode inCmpNode = createInlineComparisonNode(instructionString, commandType);
                        currentNode = createInputOperationNode(currentNode, command, inCmpNode);
                        continue;

                    case PLCEnums.DeviceType.Input:
                    case PLCEnums.DeviceType.LabelJumping:
                    case PLCEnums.DeviceType.StepLabelJumping:
                    case PLCEnums.DeviceType.MarkJumping:
                        NBlockNode inputNode = createInputNode(varName, instructionString, commandType);
                        currentNode = createInputOperationNode(currentNode, command, inputNode);
                        continue;

                    case PLCEnums.DeviceType.OutputCoil:
                        NBlockNode outputNode = createOutputCoilNode(varName, instructionString);
                        currentNode = createOutNode(currentNode, outputNode);
                        continue;

                    case PLCEnums.DeviceType.Operation:
                        NBlockNode operationNode = createOutOperationNode(instructionString);
                        currentNode = createOutNode(currentNode, operationNode);
                        continue;

                    // Block-structure commands have no device type and are matched as whole lines
                    // in createNodeFromInstruction.
                    case PLCEnums.DeviceType.None:
                        currentNode = createNodeFromInstruction(currentNode, instructionString);
                        continue;

                    // Lines of any other type are skipped and leave the cursor where it is.
                    default:
                        continue;
                }                
            }
            return rootNode;
        }

        

        #region helper

        /// <summary>
        /// Each recognized block command adds a new, empty block as a child of the cursor and makes
        /// it the cursor. The match is on the entire line, so "MPS" with extra text does not match,
        /// and an unmatched line changes nothing.
        /// </summary>
        private static NBlockNode createNodeFromInstruction(NBlockNode currentNode, string instructionString)
        {
            switch (instructionString)
            {
                case "MPS":
                    NBlockNode mpsNode = new NBlockNode(BlockType.MPS_BLOCK, null);
                    currentNode.AddChildFirst(mpsNode);
                    currentNode = mpsNode;
                    break;

                case "MRD":
                    NBlockNode mrdNode = new NBlockNode(BlockType.MRD_BLOCK, null);
                    currentNode.AddChildFirst(mrdNode);
                    currentNode = mrdNode;
                    break;

                case "MPP":
                    NBlockNode mppNode = new NBlockNode(BlockType.MPP_BLOCK, null);
                    currentNode.AddChildFirst(mppNode);
                    currentNode = mppNode;
                    break;

                case "ANB":
                    NBlockNode andNode = new NBlockNode(BlockType.AND_BLOCK, null);
                    currentNode.AddChildFirst(andNode);
                    currentNode = andNode;
                    break;

                case "ORB":
                    NBlockNode orNode = new NBlockNode(BlockType.OR_BLOCK, null);
                    currentNode.AddChildFirst(orNode);
                    currentNode = orNode;
                    break;

                default:
                    break;
            }
            return currentNode;
        }

        /// <summary>
        /// The substring checks run in a fixed order, so a command containing "LD" is treated as a
        /// load even if it also contains "OR" or "AN". A command matching none of the three is
        /// dropped without being attached. For a load, the input joins the cursor and the cursor
        /// then climbs one parent at a time. It stops at the first AND or OR block that has exactly
        /// one child, or at the root.
        /// </summary>
        private static NBlockNode createInputOperationNode(NBlockNode currentNode, string commandName, NBlockNode inputNode)
        {
            if (commandName.Contains("LD"))
            {
                currentNode.AddChildFirst(inputNode);

                while (currentNode.Parent != null)
                {
                    currentNode = currentNode.Parent;

                    if ((currentNode.NodeType == BlockType.AND_BLOCK || currentNode.NodeType == BlockType.OR_BLOCK)
                        && (currentNode.NumberOfChildren == 1))
                    {
                        break;
                    }
                }
            }
            else if (commandName.Contains("OR"))
            {
                // OR and AND commands wrap the input in a new block of that kind, and that block
                // becomes the cursor for the lines read next.
                NBlockNode orNode = new NBlockNode(BlockType.OR_BLOCK, null);
                orNode.AddChildFirst(inputNode);
                currentNode.AddChildFirst(orNode);
                currentNode = orNode;
            }
            else if (commandName.Contains("AN"))
            {
                NBlockNode andNode = new NBlockNode(BlockType.AND_BLOCK, null);
                andNode.AddChildFirst(inputNode);
                currentNode.AddChildFirst(andNode);
                currentNode = andNode;
            }
            return currentNode;
        }

        /// <summary>
        /// The first output placed on an empty root goes straight into the root. Any other output
        /// gets its own new OUT_BLOCK under the cursor, which becomes the new cursor.
        /// </summary>
        private static NBlockNode createOutNode(NBlockNode currentNode, NBlockNode outputNode)
        {
            if (currentNode.NodeType == BlockType.OUT_BLOCK && currentNode.NumberOfChildren == 0)
            {
                currentNode.AddChildFirst(outputNode);
            }
            else
            {
                NBlockNode outNode = new NBlockNode(BlockType.OUT_BLOCK, null);
                currentNode.AddChildFirst(outNode);
                currentNode = outNode;
                currentNode.AddChildFirst(outputNode);
            }
            return currentNode;
        }

        /// <summary>
        /// Operation nodes carry the fixed name "AI0", with the full statement kept in Statement.
        /// </summary>
        private static NBlockNode createOutOperationNode(string instructionString)
        {
            return new NBlockNode(BlockType.OUTPUT_BLOCK, "AI0")
            {
                Statement = instructionString,
                NodeDeviceType = PLCEnums.DeviceType.Operation
            };
        }

        private static NBlockNode createOutputCoilNode(string varName, string instructionString)
        {
            return new NBlockNode(BlockType.OUTPUT_BLOCK, varName)
            {
                Statement = instructionString,
                NodeDeviceType = PLCEnums.DeviceType.OutputCoil
            };
        }

        private static NBlockNode createInputNode(string varName, string instructionString, PLCEnums.DeviceType instructionDeviceType)
        {
            return new NBlockNode(BlockType.INPUT_BLOCK, varName)
            {
                Statement = instructionString,
                NodeDeviceType = instructionDeviceType
            };
        }

        /// <summary>
        /// Inline comparison nodes carry the fixed name "IC0", with the full statement kept in
        /// Statement.
        /// </summary>
        private static NBlockNode createInlineComparisonNode(string instructionString, PLCEnums.DeviceType instructionDeviceType)
        {
            return new NBlockNode(BlockType.INCMP_BLOCK, "IC0")
             {
                 Statement = instructionString,
                 NodeDeviceType = instructionDeviceType
             };
        }

        #endregion
    }    
}
