/*
 * Builds a tree of filter conditions: leaf nodes carry a field name, a number kept as text, an
 * unescaped string or a parsed date, and operator nodes hold either two operands or a list of
 * nodes. A reader uses a FilterQueryNodeMultiOp as its current list. Each Append call adds a
 * comparison to that list in call order, AppendMulti opens a nested list, and SelectType changes
 * the list from Enum to And or Or. AppendIn and AppendNotIn add the comparison first and hand back
 * its still empty value list for the caller to fill. ToString prints the tree as Type(op1, op2)
 * with strings requoted.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace VALRABEX.Common.Model {
    // Kinds of nodes in a filter tree
    public enum FilterQueryNodeType {
        Enum, And, Or, Equal, NotEqual, Gt, Lt, Ge, Le, IsNull, IsNotNull, In, NotIn,
        Like, StartsWith, EndsWith, String, Field, Num, DateTime,
        /// <summary>
        /// AND and OR share the values of And and Or, so a node built with either spelling compares
        /// equal to the other.
        /// </summary>
        AND = And,
        OR = Or
    }

    // A node of a filter tree read from a WHERE condition
    public class FilterQueryNode {
        public FilterQueryNodeType NodeType { get; set; }
        /// <summary>
        /// Holds the name for Field, the raw text for Num, the unescaped text for String, and a
        /// DateTime or null for DateTime; operator nodes leave it null.
        /// </summary>
        public object Value { get; set; }

        public static FilterQueryNodeField CreateField(string name) {
            return new FilterQueryNodeField() { NodeType = FilterQueryNodeType.Field, Value = name };
        }

        // The number keeps its text; readers convert it as they need
        public static FilterQueryNode CreateNumber(string text) {
            return new FilterQueryNode() { NodeType = FilterQueryNodeType.Num, Value = text };
        }

        // Takes the quoted token text
        public static FilterQueryNode CreateStringEscaped(string quoted) {
            // The first and last characters are dropped as quotes and a quote or backslash takes
            // the next character literally, so 'it''s' becomes it's.
            return new FilterQueryNode() { NodeType = FilterQueryNodeType.String, Value = Util.UnescapeSqlString(quoted) };
        }

        public static FilterQueryNode CreateDate(string text) {
            DateTime date;
            object value = null;
            // Parsing with the invariant culture keeps the result independent of the machine's
            // locale; text that doesn't parse leaves Value null instead of throwing.
            if (DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out date)) {
                value = date;
            }
            return new FilterQueryNode() { NodeType = FilterQueryNodeType.DateTime, Value = value };
        }

        public override string ToString() {
            if (NodeType == FilterQueryNodeType.String) {
                // Inner quotes are doubled again, so it's prints as 'it''s'; a backslash escape
                // read in is not restored.
                return "'" + Util.EscapeSqlString("" + Value) + "'";
            }
            // A null Value prints as empty text.
            return "" + Value;
        }
    }

    public class FilterQueryNodeField : FilterQueryNode {
        public string Prefix { get; set; }
    }

    public class FilterQueryNodeBinary : FilterQueryNode {
        public FilterQueryNode Op1 { get; set; }
        public FilterQueryNode Op2 { get; set; }

        public override string ToString() {
            // For example Equal(name, 'x'); a null operand prints as empty.
            return NodeType + "(" + Op1 + ", " + Op2 + ")";
        }
    }

    public class FilterQueryNodeMulti : FilterQueryNode {
        public List<FilterQueryNode> Nodes { get; set; }

        public FilterQueryNodeMulti() {
            // A bare multi node, as used for IN value lists, stays Enum and prints as Enum(1, 2).
            NodeType = FilterQueryNodeType.Enum;
            Nodes = new List<FilterQueryNode>();
        }

        public override string ToString() {
            return NodeType + "(" + string.Join(", ", Nodes) + ")";
        }
    }

    public class FilterQueryNodeAnd : FilterQueryNodeMulti {
        public FilterQueryNodeAnd() {
            NodeType = FilterQueryNodeType.And;
        }
    }

    // A list of conditions; an Enum until a connector selects And or Or
    public class FilterQueryNodeMultiOp : FilterQueryNodeMulti {
        /// <summary>
        /// The nested list is already in Nodes when returned, so the caller fills it in place; it
        /// stays Enum until its own SelectType.
        /// </summary>
        public FilterQueryNodeMultiOp AppendMulti() {
            var multi = new FilterQueryNodeMultiOp();
            Nodes.Add(multi);
            return multi;
        }

        public void SelectType(FilterQueryNodeType type) {
            NodeType = type;
        }

        FilterQueryNodeBinary AppendBinary(FilterQueryNodeType type, FilterQueryNode a, FilterQueryNode b) {
            var node = new FilterQueryNodeBinary() { NodeType = type, Op1 = a, Op2 = b };
            Nodes.Add(node);
            return node;
        }

        public FilterQueryNode AppendEquals(FilterQueryNode a, FilterQueryNode b) {
            return AppendBinary(FilterQueryNodeType.Equal, a, b);
        }

        public FilterQueryNode AppendGT(FilterQueryNode a, FilterQueryNode b) {
            return AppendBinary(FilterQueryNodeType.Gt, a, b);
        }

        public FilterQueryNode AppendGTE(FilterQueryNode a, FilterQueryNode b) {
            return AppendBinary(FilterQueryNodeType.Ge, a, b);
        }

        public FilterQueryNode AppendLT(FilterQueryNode a, FilterQueryNode b) {
            return AppendBinary(FilterQueryNodeType.Lt, a, b);
        }

        public FilterQueryNode AppendLTE(FilterQueryNode a, FilterQueryNode b) {
            return AppendBinary(FilterQueryNodeType.Le, a, b);
        }

        // %x% is contains, x% starts with, %x ends with; a lone % stays as it is
        public FilterQueryNode AppendContainsLike(FilterQueryNode a, string pattern) {
            var type = FilterQueryNodeType.Like;
            // Traces: "%ab%" gives Like "ab", "ab%" gives StartsWith "ab", "%ab" gives EndsWith
            // "ab", "ab" gives Like "ab", and "%%" gives Like with empty text. A % inside, as in
            // "a%b", is kept because Trim only strips the ends.
            if (pattern != "%") {
                bool starts = pattern.StartsWith("%"), ends = pattern.EndsWith("%");
                if (ends && !starts) {
                    type = FilterQueryNodeType.StartsWith;
                } else if (starts && !ends) {
                    type = FilterQueryNodeType.EndsWith;
                }
                pattern = pattern.Trim('%');
            }
            // The pattern goes in as given, without unescaping.
            var text = new FilterQueryNode() { NodeType = FilterQueryNodeType.String, Value = pattern };
            return AppendBinary(type, a, text);
        }

        // The returned list receives the values
        public FilterQueryNodeMulti AppendIn(FilterQueryNode field) {
            // Op2 is the new FilterQueryNodeMulti, so the cast holds; values added to the returned
            // list appear inside the In node already in Nodes.
            return (FilterQueryNodeMulti)AppendBinary(FilterQueryNodeType.In, field, new FilterQueryNodeMulti()).Op2;
        }

        public FilterQueryNodeMulti AppendNotIn(FilterQueryNode field) {
            // Same as AppendIn but with NotIn as the node type.
            return (FilterQueryNodeMulti)AppendBinary(FilterQueryNodeType.NotIn, field, new FilterQueryNodeMulti()).Op2;
        }
    }
}
