/*
 * Tests WhereParser, which parses SQL-style where text into a tree of filter nodes and renders
 * that tree either as SQL text or as a JSON filter, along with the Util and DTUtils helpers for
 * quoting and dates. Most tests go through the Sql and Json helpers, each of which parses and then
 * renders in one step.
 */
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using VALRABEX.Common;
using VALRABEX.Common.Model;
using VALRABEX.Common.WhereFilter;
using Xunit;

public class WhereParserTests {
    /// <summary>
    /// Dates are formatted as yyyy-MM-dd, so date_format and convert wrappers come out as bare
    /// dates, as MakesSqlConditions expects.
    /// </summary>
    static string Sql(string where) {
        return WhereParser.MakeQuerySQL(WhereParser.ParseSQLWhereClause(where), d => d.ToString("yyyy-MM-dd"));
    }

    static string Json(string where) {
        // Formatting.None gives compact JSON, so the tests can compare exact strings.
        return WhereParser.MakeQuery(WhereParser.ParseSQLWhereClause(where)).ToString(Formatting.None);
    }

    [Fact]
    public void ProgramPrintsTreeQueryAndSql() {
        var output = new StringWriter();
        var stdout = Console.Out;
        // Console output is captured so Main's printout can be checked, and the finally block
        // restores the real writer even if Main throws.
        Console.SetOut(output);
        try {
            // Main is static and non-public, so reflection needs both binding flags; it is given
            // an empty args array.
            typeof(WhereParser).GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new object[] { new string[0] });
        } finally {
            Console.SetOut(stdout);
        }
        var text = output.ToString();
        Assert.Contains("Res: And(", text);
        // The pattern accepts day 07 or 08 and any hh:mm, so the printed date_modified value is
        // not pinned to one instant.
        Assert.Matches(@"QuerySQL: \( date_modified > 2014-05-0[78] \d\d:\d\d AND a = 1 AND b = 2 AND c = 'str3' AND \( q = 5 OR p = 3.7 \) AND T IN \(1, 2, 3, 4\) AND Q NOT IN \('1', '2', '3', '4'\) \)", text);
        // Takes the JSON between "Query: " and "QuerySQL:", where 7 is the length of "Query: ".
        var query = JObject.Parse(text.Substring(text.IndexOf("Query: ") + 7, text.IndexOf("QuerySQL:") - text.IndexOf("Query: ") - 7));
        // Indexes follow clause order: 0 is date_modified, 4 is the OR group, 5 is IN and 6 is NOT
        // IN.
        var and = (JArray)query["$and"];
        Assert.NotNull(and[0]["date_modified"]["$gt"]);
        Assert.Equal("{\"$or\":[{\"q\":5},{\"p\":3.7}]}", and[4].ToString(Formatting.None));
        Assert.Equal("{\"T\":{\"$in\":[1,2,3,4]}}", and[5].ToString(Formatting.None));
        Assert.Equal("{\"Q\":{\"$not_in\":[\"1\",\"2\",\"3\",\"4\"]}}", and[6].ToString(Formatting.None));
    }

    [Fact]
    public void ParsesConditionsIntoTree() {
        var single = WhereParser.ParseSQLWhereClause("a = 1");
        // A lone condition comes back as an Enum node holding one binary node, not as an And.
        Assert.Equal(FilterQueryNodeType.Enum, single.NodeType);
        var eq = Assert.IsType<FilterQueryNodeBinary>(Assert.Single(single.Nodes));
        Assert.Equal("a", eq.Op1.Value);
        Assert.Equal("1", eq.Op2.Value);

        var or = WhereParser.ParseSQLWhereClause("a = 1 or b = 2");
        Assert.Equal(FilterQueryNodeType.Or, or.NodeType);
        Assert.Equal(2, or.Nodes.Count);

        var nested = WhereParser.ParseSQLWhereClause("a = 1 AND (b = 2 OR (c < 3 and d >= 4))");
        var inner = Assert.IsAssignableFrom<FilterQueryNodeMulti>(nested.Nodes[1]);
        Assert.Equal(FilterQueryNodeType.Or, inner.NodeType);
        Assert.Equal(FilterQueryNodeType.And, inner.Nodes[1].NodeType);

        // Null, whitespace-only and empty input all give null rather than an empty node.
        Assert.Null(WhereParser.ParseSQLWhereClause(null));
        Assert.Null(WhereParser.ParseSQLWhereClause("   "));
        Assert.Null(WhereParser.ParseSQLWhereClauseAnd(""));
    }

    [Fact]
    public void ParseAndWrapsSingleConditionAndTakesOverLists() {
        // A top-level Or is wrapped in an And with a single child, while an And list keeps both
        // conditions as direct children.
        var single = WhereParser.ParseSQLWhereClauseAnd("a = 1 OR b = 2");
        Assert.Equal(FilterQueryNodeType.And, single.NodeType);
        Assert.Equal(FilterQueryNodeType.Or, Assert.Single(single.Nodes).NodeType);
        Assert.Equal(2, WhereParser.ParseSQLWhereClauseAnd("a = 1 AND b = 2").Nodes.Count);
    }

    [Fact]
    public void MakesSqlConditions() {
        Assert.Equal("( a = 1 OR b <= 2.5 )", Sql("a=1 OR b<=2.5"));
        // A doubled quote inside the literal stays doubled in the SQL output.
        Assert.Equal("x IN ('p', 'q''s')", Sql("x in ('p', 'q''s')"));
        Assert.Equal("x NOT IN (1, 2)", Sql("x Not In (1, 2)"));
        Assert.Equal("( a >= 2014-05-08 AND b < 2014-06-01 )", Sql("a >= date_format('2014-05-08', '%Y') AND b < convert(DATETIME, '2014-06-01')"));
    }

    [Fact]
    public void MakesJsonFilters() {
        Assert.Equal("{\"$and\":[{\"a\":{\"$lt\":-1}},{\"b\":{\"$gte\":\"x\"}}]}", Json("a < -1 AND b >= 'x'"));
        // A single condition renders as a JSON array instead of an $and object, and a trailing %
        // becomes $starts.
        Assert.Equal("[{\"name\":{\"$starts\":\"Jo\"}}]", Json("name LIKE 'Jo%'"));
    }

    [Fact]
    public void LikeFormsFollowPercentSigns() {
        // LIKE output ends with a space, and the pattern text is kept as written.
        Assert.Equal("name LIKE '%o''k%' ", Sql("name like '%o''k%'"));
        Assert.Equal("name LIKE 'Jo%' ", Sql("name LIKE 'Jo%'"));
        Assert.Equal("name LIKE '%son' ", Sql("name LIKE '%son'"));
        Assert.Equal("name LIKE '%' ", Sql("name LIKE '%'"));
        Assert.Equal("[{\"name\":{\"$ends\":\"son\"}}]", Json("name LIKE '%son'"));
    }

    [Fact]
    public void EscapingAndOperandRules() {
        // Surrounding quotes are removed, and both doubled-quote and backslash escapes are undone.
        Assert.Equal("it's", Util.UnescapeSqlString("'it''s'"));
        Assert.Equal("a'b\\c", Util.UnescapeSqlString("'a\\'b\\\\c'"));
        Assert.Equal("it''s", Util.EscapeSqlString("it's"));
        // DateTime.MinValue yields the supplied default string.
        Assert.Equal("1900-01-01 00:00", DTUtils.makeSugarDateTime(DateTime.MinValue, "1900-01-01 00:00"));
        Assert.Equal("2014-05-08 13:45", DTUtils.makeSugarDateTime(new DateTime(2014, 5, 8, 13, 45, 0), "1900-01-01 00:00"));
        Assert.Equal("p = 3.70", Sql("p = 3.70"));
        // JSON normalizes numbers, turning 3.70 into 3.7 and 007 into 7, while SQL keeps 3.70 as
        // written.
        Assert.Equal("{\"$and\":[{\"p\":3.7},{\"n\":7}]}", Json("p = 3.70 AND n = 007"));
        Assert.Equal("name = 'Zo\u00eb'", Sql("name = 'Zo\u00eb'"));
        var culture = CultureInfo.CurrentCulture;
        // de-DE uses a comma as the decimal separator, so this shows 3.70 still parses the same
        // way; the culture is restored in finally.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try {
            Assert.Equal("[{\"p\":3.7}]", Json("p = 3.70"));
        } finally {
            CultureInfo.CurrentCulture = culture;
        }
    }
}
