/*
 * Turns a WHERE-clause string into a tree of FilterQueryNode objects and renders that tree as
 * either a JSON filter or an SQL condition string. ParseSQLWhereClause runs text through the
 * ANTLR-generated WhereExpr lexer, parser and tree parser, and ParseSQLWhereClauseAnd reshapes its
 * result so the top node is always an And. MakeQuery and MakeQuerySQL each walk the tree
 * recursively, switching on NodeType, and share no state. The SQL side takes an SQLDateMaker
 * delegate for date literals, and DateMakerDefault is one such delegate. Main runs parse, JSON
 * rendering and SQL rendering in that order on a sample expression.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Globalization;

using Antlr.Runtime;
using Antlr.Runtime.Tree;

using WhereExpr;
using Newtonsoft.Json.Linq;

using VALRABEX.Common.Model;

namespace VALRABEX.Common.WhereFilter {
    // Converts a WHERE filter string into a JSON filter object or an SQL condition
    public class WhereParser {

        // Make Json search filter from read expresion tree
        // Sample output: { a: { $gt: 1}, $or: [ { b: 2 }, { b: 3 } ] }
        public static JToken MakeQuery(FilterQueryNode q) {
            // Each comparison node becomes { field: { $op: value } }, where the key is Op1.Value
            // as text and the value is Op2 converted recursively, so a > 1 gives { "a": { "$gt": 1
            // } }.
            switch (q.NodeType)
            {
                // Or and And share one body and differ only in the key, "$or" or "$and". Both rely
                // on q being a FilterQueryNodeMulti whose children each become one array element.
                case FilterQueryNodeType.Or:      // $$and and $$or now get over in single way
                case FilterQueryNodeType.And:
                    JObject ret = new JObject();
                    JArray arr = new JArray();
                    if (q.NodeType == FilterQueryNodeType.Or)
                    {
                        ret["$or"] = arr;
                    }
                    else
                    {
                        ret["$and"] = arr;
                    }
                    foreach (var n in (q as FilterQueryNodeMulti).Nodes) {
                        arr.Add(MakeQuery(n));
                    }
                    return ret;

                // A value list, such as the right side of IN, becomes a bare JSON array, so
                // (1,2,3) gives [1,2,3].
                case FilterQueryNodeType.Enum:
                    JArray nodes = new JArray();
                    foreach (var n in (q as FilterQueryNodeMulti).Nodes)
                    {
                        nodes.Add(MakeQuery(n));
                    }
                    return nodes;

                case FilterQueryNodeType.Equal:
                    FilterQueryNodeBinary fqEq = q as FilterQueryNodeBinary;
                    // Equal is the only comparison with no operator wrapper: a = 1 gives { "a": 1
                    // }.
                    return new JObject() { ["" + fqEq.Op1.Value] = MakeQuery(fqEq.Op2) };
                case FilterQueryNodeType.NotEqual:
                    FilterQueryNodeBinary fqNe = q as FilterQueryNodeBinary;
                    JObject o = new JObject();

                    JObject val = new JObject();
                    val["$not_equals"] = MakeQuery(fqNe.Op2);

                    o["" + fqNe.Op1.Value] = val;

                    return o;

                case FilterQueryNodeType.Gt:
                    FilterQueryNodeBinary fqGt = q as FilterQueryNodeBinary;
                    JObject gto = new JObject();

                    JObject gtVal = new JObject();
                    gtVal["$gt"] = MakeQuery(fqGt.Op2);

                    gto["" + fqGt.Op1.Value] = gtVal;

                    return gto;
                case FilterQueryNodeType.Lt:
                    FilterQueryNodeBinary fqLt = q as FilterQueryNodeBinary;
                    JObject lto = new JObject();

                    JObject ltVal = new JObject();
                    ltVal["$lt"] = MakeQuery(fqLt.Op2);

                    lto["" + fqLt.Op1.Value] = ltVal;

                    return lto;
                case FilterQueryNodeType.Ge:
                    FilterQueryNodeBinary fqGe = q as FilterQueryNodeBinary;
                    JObject geo = new JObject();

                    JObject geVal = new JObject();
                    geVal["$gte"] = MakeQuery(fqGe.Op2);

                    geo["" + fqGe.Op1.Value] = geVal;

                    return geo;
                case FilterQueryNodeType.Le:
                    FilterQueryNodeBinary fqLe = q as FilterQueryNodeBinary;
                    JObject leo = new JObject();

                    JObject leVal = new JObject();
                    leVal["$lte"] = MakeQuery(fqLe.Op2);

                    leo["" + fqLe.Op1.Value] = leVal;

                    return leo;
                // IsNull and IsNotNull still convert Op2 into the operator value, whereas the SQL
                // renderer reads only Op1 for these node types.
                case FilterQueryNodeType.IsNull:
                    FilterQueryNodeBinary fqIsNull = q as FilterQueryNodeBinary;
                    JObject isNullObj = new JObject();

                    JObject isNullVal = new JObject();
                    isNullVal["$is_null"] = MakeQuery(fqIsNull.Op2);

                    isNullObj["" + fqIsNull.Op1.Value] = isNullVal;

                    return isNullObj;
                case FilterQueryNodeType.IsNotNull:
                    FilterQueryNodeBinary fqIsNotNull = q as FilterQueryNodeBinary;
                    JObject isNotNullObj = new JObject();

                    JObject isNotNullVal = new JObject();
                    isNotNullVal["$not_null"] = MakeQuery(fqIsNotNull.Op2);

                    isNotNullObj["" + fqIsNotNull.Op1.Value] = isNotNullVal;

                    return isNotNullObj;
                case FilterQueryNodeType.In:
                    FilterQueryNodeBinary fqIn = q as FilterQueryNodeBinary;
                    JObject io = new JObject();

                    JObject inVal = new JObject();
                    inVal["$in"] = MakeQuery(fqIn.Op2);

                    io["" + fqIn.Op1.Value] = inVal;

                    return io;
                case FilterQueryNodeType.NotIn:
                    FilterQueryNodeBinary fqNin = q as FilterQueryNodeBinary;
                    JObject ino = new JObject();

                    JObject ninVal = new JObject();
                    ninVal["$not_in"] = MakeQuery(fqNin.Op2);

                    ino["" + fqNin.Op1.Value] = ninVal;

                    return ino;
                // Like, StartsWith and EndsWith map to $contains, $starts and $ends with the raw
                // value. Unlike the SQL side, no % wildcards are added here.
                case FilterQueryNodeType.Like:
                    FilterQueryNodeBinary fqLike = q as FilterQueryNodeBinary;
                    JObject likeo = new JObject();

                    JObject likeVal = new JObject();
                    likeVal["$contains"] = MakeQuery(fqLike.Op2);

                    likeo["" + fqLike.Op1.Value] = likeVal;

                    return likeo;
                case FilterQueryNodeType.StartsWith:
                    FilterQueryNodeBinary fqStarts = q as FilterQueryNodeBinary;
                    JObject starto = new JObject();

                    JObject startVal = new JObject();
                    startVal["$starts"] = MakeQuery(fqStarts.Op2);

                    starto["" + fqStarts.Op1.Value] = startVal;

                    return starto;
                case FilterQueryNodeType.EndsWith:
                    FilterQueryNodeBinary fqEnds = q as FilterQueryNodeBinary;
                    JObject endso = new JObject();

                    JObject endVal = new JObject();
                    endVal["$ends"] = MakeQuery(fqEnds.Op2);

                    endso["" + fqEnds.Op1.Value] = endVal;

                    return endso;

                case FilterQueryNodeType.String:
                    return new JValue("" + q.Value);

                case FilterQueryNodeType.Field:
                    // Field nodes give null because field names reach the JSON only as object
                    // keys, through Op1.Value.
                    return null;

                case FilterQueryNodeType.Num:
                    // Int is tried first and then double with invariant culture, and anything else
                    // stays a string. For example, "3.7" fails int and becomes 3.7, while
                    // "99999999999" overflows int and becomes a double.
                    int intVal = 0;
                    if (int.TryParse("" + q.Value, out intVal))
                    {
                        return new JValue(intVal);
                    }
                    double realVal = 0;
                    if (double.TryParse("" + q.Value, NumberStyles.Any, CultureInfo.InvariantCulture, out realVal))
                    {
                        return new JValue(realVal);
                    }
                    return new JValue("" + q.Value);

                case FilterQueryNodeType.DateTime:
					// If Value is not a DateTime, the cast gives null and the result is a JSON
					// null value.
					DateTime? v = (q.Value as DateTime?);
					return new JValue(v);

                default:
                    // Node types not handled above give null in the JSON output.
                    return null;
            }
        }


        // Default datetime converter for filters
        public static String DateMakerDefault(DateTime dtVal)
        {
            // The value is converted to UTC before formatting, so SQL date literals built by this
            // default are in UTC.
            return DTUtils.makeSugarDateTime(dtVal.ToUniversalTime(), "1900-01-01 00:00");
        }

        // Datetime convertor in Sql
        public delegate String SQLDateMaker(System.DateTime dtVal);


        // Make SQL where condition from read expresion tree
        public static String MakeQuerySQL(FilterQueryNode q, SQLDateMaker dateMaker) {
            // Fields render as optionally prefixed names, strings are escaped and single-quoted,
            // numbers are emitted as text, and dates go through dateMaker. For example, a=1 gives
            // "a = 1".
            switch (q.NodeType) {
                case FilterQueryNodeType.Or:      // $$and and $$or now get over in single way
                case FilterQueryNodeType.And:

                    string SqlAnd = "";
                    string SqlAndRes = "";

                    // A group with no children gives an empty string, and no parentheses are
                    // added.
                    bool skipWrapping = (q as FilterQueryNodeMulti).Nodes.Count < 1;

                    foreach (var n in (q as FilterQueryNodeMulti).Nodes) {
                        // The separator is empty for the first child and is set afterwards, so
                        // there is no leading operator. And over a=1 and b=2 gives "( a = 1 AND b
                        // = 2 )", and the parentheses keep a nested OR group's precedence inside
                        // an AND.
                        SqlAndRes += SqlAnd + MakeQuerySQL(n, dateMaker);
                        if (q.NodeType == FilterQueryNodeType.Or)
                        {
                            SqlAnd = " OR ";
                        }
                        else
                        {
                            SqlAnd = " AND ";
                        }
                    }
                    
                    if ( !skipWrapping && SqlAndRes.Length > 0)
                    {
                        SqlAndRes = "( " + SqlAndRes + " )";
                    }

                    return SqlAndRes;

                case FilterQueryNodeType.Enum:
                    string SqlEnum = "";
                    string SqlEnumRes = "";

                    foreach (var n in (q as FilterQueryNodeMulti).Nodes){
                        // Values are joined with ", " for IN lists, so (1,'x') gives "1, 'x'",
                        // with each string quoted on its own.
                        SqlEnumRes += SqlEnum + MakeQuerySQL(n, dateMaker);
                        SqlEnum = ", ";
                    }
                    return SqlEnumRes;

                case FilterQueryNodeType.Equal : 
                    FilterQueryNodeBinary fqEq = q as FilterQueryNodeBinary;
                    return MakeQuerySQL(fqEq.Op1, dateMaker) + " = " + MakeQuerySQL(fqEq.Op2, dateMaker);

                case FilterQueryNodeType.NotEqual:
                    FilterQueryNodeBinary fqNe = q as FilterQueryNodeBinary;
                    return MakeQuerySQL(fqNe.Op1, dateMaker) + " <> " + MakeQuerySQL(fqNe.Op2, dateMaker);

                case FilterQueryNodeType.Gt:
                    FilterQueryNodeBinary fqGt = q as FilterQueryNodeBinary;
                    return MakeQuerySQL(fqGt.Op1, dateMaker) + " > " + MakeQuerySQL(fqGt.Op2, dateMaker);

                case FilterQueryNodeType.Lt:
                    FilterQueryNodeBinary fqLt = q as FilterQueryNodeBinary;
                    return MakeQuerySQL(fqLt.Op1, dateMaker) + " < " + MakeQuerySQL(fqLt.Op2, dateMaker);

                case FilterQueryNodeType.Ge:
                    FilterQueryNodeBinary fqGe = q as FilterQueryNodeBinary;
                    return MakeQuerySQL(fqGe.Op1, dateMaker) + " >= " + MakeQuerySQL(fqGe.Op2, dateMaker); 
                    
                case FilterQueryNodeType.Le:
                    FilterQueryNodeBinary fqLe = q as FilterQueryNodeBinary;
                    return MakeQuerySQL(fqLe.Op1, dateMaker) + " <= " + MakeQuerySQL(fqLe.Op2, dateMaker);  

                case FilterQueryNodeType.IsNull:
                    FilterQueryNodeBinary fqIsNull = q as FilterQueryNodeBinary;
                    // Only the field is used, and a trailing space is appended, as with IS NOT
                    // NULL and the LIKE forms.
                    return MakeQuerySQL(fqIsNull.Op1, dateMaker) + " IS NULL "; 
 
                case FilterQueryNodeType.IsNotNull:
                    FilterQueryNodeBinary fqIsNotNull = q as FilterQueryNodeBinary;
                    return MakeQuerySQL(fqIsNotNull.Op1, dateMaker) + " IS NOT NULL "; 

                case FilterQueryNodeType.In: 
                    FilterQueryNodeBinary fqIn = q as FilterQueryNodeBinary;
                    // The Enum rendering is wrapped in parentheses, so T IN (1,2) gives "T IN (1,
                    // 2)".
                    return MakeQuerySQL(fqIn.Op1, dateMaker) + " IN (" + MakeQuerySQL(fqIn.Op2, dateMaker) + ")"; 

                case FilterQueryNodeType.NotIn: 
                    FilterQueryNodeBinary fqNin = q as FilterQueryNodeBinary;
                    return MakeQuerySQL(fqNin.Op1, dateMaker) + " NOT IN (" + MakeQuerySQL(fqNin.Op2, dateMaker) + ")"; 

                case FilterQueryNodeType.Like:
                    FilterQueryNodeBinary fqLike = q as FilterQueryNodeBinary;
                    // Op2.Value is taken as raw text instead of being rendered recursively, so
                    // escaping and quoting happen here, with % on both sides: name LIKE abc gives
                    // "name LIKE '%abc%' ".
                    return MakeQuerySQL(fqLike.Op1, dateMaker) + " LIKE '" + EscapeSQLSearch("" + fqLike.Op2.Value, true, true) + "' "; 

                case FilterQueryNodeType.StartsWith: 
                    FilterQueryNodeBinary fqStarts = q as FilterQueryNodeBinary;
                    // StartsWith passes starts=false and ends=true, so "abc" becomes 'abc%'.
                    // EndsWith below does the opposite and gives '%abc'.
                    return MakeQuerySQL(fqStarts.Op1, dateMaker) + " LIKE '" + EscapeSQLSearch("" + fqStarts.Op2.Value, false, true) + "' "; 

                case FilterQueryNodeType.EndsWith: 
                    FilterQueryNodeBinary fqEnds = q as FilterQueryNodeBinary;
                    return MakeQuerySQL(fqEnds.Op1, dateMaker) + " LIKE '" + EscapeSQLSearch("" + fqEnds.Op2.Value, true, false) + "' "; 

                case FilterQueryNodeType.String: 
                    // String constants are escaped by Util.EscapeSqlString and then wrapped in
                    // single quotes.
                    return "'" + Util.EscapeSqlString("" + q.Value) +"'";

                case FilterQueryNodeType.Field: 
                    FilterQueryNodeField qField = q as FilterQueryNodeField;

                    string field = "" + q.Value;
                    // A non-empty Prefix qualifies the name: Prefix "t" with field "a" gives
                    // "t.a".
                    if (!string.IsNullOrEmpty(qField.Prefix))
                    {
                        field = qField.Prefix + "." + field;
                    }
					return field;

                case FilterQueryNodeType.Num:
                    // The numeric text is emitted as read and is not reparsed, so "3.7" stays
                    // "3.7".
                    return "" + q.Value;

				case FilterQueryNodeType.DateTime:
					DateTime? v = (q.Value as DateTime?);
					// v.Value throws InvalidOperationException when the node's Value is not a
					// DateTime, because the cast then gives null.
					return dateMaker(v.Value);

                default:                    
                    // Unknown node types produce an error text inside the returned SQL instead of
                    // throwing an exception.
                    return "ERROR: Unrecognized node: " + q.NodeType + " : " + q.Value;
            }
        }

        // Method escapes given search constant and handles % sign 
        // specifically and according to existing lookup
        // @param starts - should there be % added in the beginning
        // @param ends  - should there be % added in the end
        private static string EscapeSQLSearch(String val, bool starts, bool ends)
        {
            // A lone "%" is returned unchanged, with no escaping and no extra wildcards.
            if (val == "%")
            {
                return val;
            }
            // Escaping happens before the wildcards are added, so the added % signs are never
            // escaped. starts=true and ends=false turn "abc" into "%abc".
            string res = Util.EscapeSqlString(val);
            if (starts)
            {
                res = "%" + res;
            }

            if (ends)
            {
                res += "%";
            }

            return res;
        }


        /// <summary>
        /// Normalizes the parse result so callers always receive an And node, or null for blank
        /// input. A top-level And or Enum hands its Nodes over directly, while any other node,
        /// including an Or, becomes the single child of a new And. For example, a=1 gives And[a=1].
        /// </summary>
        public static FilterQueryNodeAnd ParseSQLWhereClauseAnd(String expression)
        {
            var parsedWhere = ParseSQLWhereClause(expression);
            if (parsedWhere == null)
            {
                return null;
            }

            var andClause = new FilterQueryNodeAnd();

            if (parsedWhere.NodeType == FilterQueryNodeType.And
                || parsedWhere.NodeType == FilterQueryNodeType.Enum)
            {
                // A top-level Enum is treated like And, so its elements become the conjuncts.
                andClause.Nodes = parsedWhere.Nodes;
            }
            else
            {
                andClause.Nodes.Add(parsedWhere);
            }

            return andClause;
        }

        /// <summary>
        /// Method parses SQL expression and returns operator
        /// </summary>
        public static FilterQueryNodeMultiOp ParseSQLWhereClause(String expression)
        {
            // Null, empty and whitespace-only input return null before any lexer is built.
            if (string.IsNullOrEmpty((expression??"").Trim()))
            {
                return null;
            }
            // The expression is encoded as UTF-8 bytes, because ANTLRInputStream reads from a
            // Stream.
            Stream s = new MemoryStream(Encoding.UTF8.GetBytes(expression));

            // parse
            WhereExpr.WhereExprLexer lexer = new WhereExpr.WhereExprLexer(new ANTLRInputStream(s));
            WhereExpr.WhereExprParser parser = new WhereExpr.WhereExprParser(new CommonTokenStream( lexer ));
            parser.TraceDestination = Console.Out;

            // The parser builds an AST from the whole condition, and the tree parser below then
            // walks that AST to produce FilterQueryNode objects.
            var r = parser.startWhereCondition();
            var t = r.Tree;

            CommonTreeNodeStream ost = new CommonTreeNodeStream(t);
            WhereExpr.WhereExprTree tp = new WhereExpr.WhereExprTree(ost);
            ost.Reset();
            tp.TraceDestination = Console.Out;

            // An empty FilterQueryNodeMultiOp is handed to startConditionClause, and that call's
            // return value is the method's result.
            FilterQueryNodeMultiOp tester = new FilterQueryNodeMultiOp();

            return tp.startConditionClause(tester);
        }


        /// <summary>
        /// Invariant culture is set first so that culture-sensitive formatting and parsing during
        /// this run use '.' decimals.
        /// </summary>
        static void Main(string[] args) {
            System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
            // The sample covers a to_date call, integers, a decimal, a quoted string, a
            // parenthesized OR group, IN and NOT IN.
            FilterQueryNodeMultiOp res = ParseSQLWhereClause("date_modified>to_date('2014-05-08') AND a=1 AND b=2 AND c='str3' AND ( q=5 OR p=3.7 ) AND T IN (1,2,3,4) AND Q NOT IN ('1', '2', '3', '4')");

            Console.WriteLine("Res: " + res);

            JToken tkn = MakeQuery(res);
            Console.WriteLine("Query: " + tkn);

            // DateMakerDefault is passed as the SQLDateMaker delegate, so date literals are
            // formatted in UTC.
            Console.WriteLine("QuerySQL: " + MakeQuerySQL(res, DateMakerDefault));
        }
    }
}
