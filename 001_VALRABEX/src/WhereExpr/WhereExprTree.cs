namespace WhereExpr {

using System;
using System.Collections.Generic;
using Antlr.Runtime;
using IList 		= System.Collections.IList;
using ArrayList 	= System.Collections.ArrayList;

using IDictionary	= System.Collections.IDictionary;
using Hashtable 	= System.Collections.Hashtable;

using Antlr.Runtime.Tree;
using VALRABEX.Common;
using VALRABEX.Common.Model;

[System.CodeDom.Compiler.GeneratedCodeAttribute("ANTLR", "3.5.0.2")]
[System.CLSCompliant(false)]
public class WhereExprTree : TreeParser {
	internal static readonly string[] tokenNames = new string[] {
		"<invalid>", "<EOR>", "<DOWN>", "<UP>", "DOUBLE", "ESC_SEQ", "ID", "IDCHAR", 
		"SIMPLE_LETTER", "STRING", "TOKEN_AND", "TOKEN_IN", "TOKEN_LIKE", "TOKEN_NOT", 
		"TOKEN_OR", "WS", "'('", "')'", "','", "'<'", "'<='", "'='", "'>'", "'>='"
	};
	public const int EOF=-1;
	public const int DOUBLE=4;
	public const int ESC_SEQ=5;
	public const int ID=6;
	public const int IDCHAR=7;
	public const int SIMPLE_LETTER=8;
	public const int STRING=9;
	public const int TOKEN_AND=10;
	public const int TOKEN_IN=11;
	public const int TOKEN_LIKE=12;
	public const int TOKEN_NOT=13;
	public const int TOKEN_OR=14;
	public const int WS=15;
	public const int T__16=16;
	public const int T__17=17;
	public const int T__18=18;
	public const int T__19=19;
	public const int T__20=20;
	public const int T__21=21;
	public const int T__22=22;
	public const int T__23=23;


	public WhereExprTree(ITreeNodeStream input)
		: this(input, new RecognizerSharedState()) {
	}

	public WhereExprTree(ITreeNodeStream input, RecognizerSharedState state)
		: base(input, state) {

	}


	
	public override string[] TokenNames {
		get { return WhereExprTree.tokenNames; }
	}

	public override string GrammarFileName {
		get { return "WhereExprTree.g"; }
	}


	// $ANTLR start "startConditionClause"
	// D:\\deproject\\WhereExprTree.g:23:1: startConditionClause[FilterQueryNodeMultiOp parent] returns [FilterQueryNodeMultiOp result] : conditionClause[$parent] ;
	[GrammarRule("startConditionClause")]
	public FilterQueryNodeMultiOp startConditionClause(FilterQueryNodeMultiOp parent)
	{
		FilterQueryNodeMultiOp result = null;

		try {
			// D:\\deproject\\WhereExprTree.g:23:82: ( conditionClause[$parent] )
			// D:\\deproject\\WhereExprTree.g:24:2: conditionClause[$parent]
			{
			PushFollow(Follow._conditionClause_in_startConditionClause71);
			FilterQueryNodeMultiOp conditionClause1 = conditionClause(parent);

			PopFollow();

			result = conditionClause1;
			}

		}
		catch (RecognitionException re) {
			ReportError(re);
			Recover(input, re);
		}
		finally {
		}
		return result;
	}
	// $ANTLR end "startConditionClause"


	// $ANTLR start "conditionClause"
	// D:\\deproject\\WhereExprTree.g:26:1: conditionClause[FilterQueryNodeMultiOp parent] returns [FilterQueryNodeMultiOp result] : ( condOp[result] )+ ;
	[GrammarRule("conditionClause")]
	private FilterQueryNodeMultiOp conditionClause(FilterQueryNodeMultiOp parent)
	{
		FilterQueryNodeMultiOp result = null;

		try {
			// D:\\deproject\\WhereExprTree.g:26:82: ( ( condOp[result] )+ )
			// D:\\deproject\\WhereExprTree.g:27:2: ( condOp[result] )+
			{
			result = parent.AppendMulti();
			// D:\\deproject\\WhereExprTree.g:27:60: ( condOp[result] )+
			int cnt1 = 0;
			try { DebugEnterSubRule(1);
			while (true)
			{
				int alt1 = 2;
				try
				{
					int LA1_0 = input.LA(1);

					if ((LA1_0 == TOKEN_AND || (LA1_0 >= TOKEN_IN && LA1_0 <= TOKEN_OR) || LA1_0 == 16 || (LA1_0 >= 19 && LA1_0 <= 23)))
					{
						alt1 = 1;
					}


				}
				finally
				{
					DebugExitDecision(1);
				}
				if (alt1 == 1)
				{
					DebugEnterAlt(1);
					// D:\\deproject\\WhereExprTree.g:27:60: condOp[result]
					{
					PushFollow(Follow._condOp_in_conditionClause95);
					condOp(result);

					PopFollow();


					}
				}
				else
				{
					if (cnt1 >= 1)
						break;

					EarlyExitException eee1 = new EarlyExitException( 1, input );
					DebugRecognitionException(eee1);
					throw eee1;
				}
				cnt1++;
			}

			} finally { DebugExitSubRule(1); }


			}

		}
		catch (RecognitionException re) {
			ReportError(re);
			Recover(input, re);
		}
		finally {
		}
		return result;
	}
	// $ANTLR end "conditionClause"


	// $ANTLR start "condOp"
	// D:\\deproject\\WhereExprTree.g:29:1: condOp[FilterQueryNodeMultiOp parent] returns [FilterQueryNode result] : ( ^( '=' a= condOperand b= condOperand ) | ^( '>' a= condOperand b= condOperand ) | ^( '>=' a= condOperand b= condOperand ) | ^( '<' a= condOperand b= condOperand ) | ^( '<=' a= condOperand b= condOperand ) | ^( TOKEN_LIKE a= condOperand x= stringOp ) | ^( TOKEN_AND a= condOp[$parent] ) | ^( TOKEN_OR a= condOp[$parent] ) | ^( TOKEN_IN a= inId[$parent] ( inSet[$a] )+ ) | ^( TOKEN_NOT a= notInId[$parent] ( inSet[$a] )+ ) | ^( '(' conditionClause[$parent] ) );
	[GrammarRule("condOp")]
	private FilterQueryNode condOp(FilterQueryNodeMultiOp parent)
	{
		FilterQueryNode result = null;

		FilterQueryNode a = default(FilterQueryNode);
		FilterQueryNode b = default(FilterQueryNode);
		string x = default(string);
		FilterQueryNodeMulti inId2 = default(FilterQueryNodeMulti);

		try {
			// D:\\deproject\\WhereExprTree.g:29:76: ( ^( '=' a= condOperand b= condOperand ) | ^( '>' a= condOperand b= condOperand ) | ^( '>=' a= condOperand b= condOperand ) | ^( '<' a= condOperand b= condOperand ) | ^( '<=' a= condOperand b= condOperand ) | ^( TOKEN_LIKE a= condOperand x= stringOp ) | ^( TOKEN_AND a= condOp[$parent] ) | ^( TOKEN_OR a= condOp[$parent] ) | ^( TOKEN_IN a= inId[$parent] ( inSet[$a] )+ ) | ^( TOKEN_NOT a= notInId[$parent] ( inSet[$a] )+ ) | ^( '(' conditionClause[$parent] ) )
			int alt4 = 11;
			try
			{
				switch ( input.LA(1) )
				{
				case 21:
					{
					alt4 = 1;
					}
					break;
				case 22:
					{
					alt4 = 2;
					}
					break;
				case 23:
					{
					alt4 = 3;
					}
					break;
				case 19:
					{
					alt4 = 4;
					}
					break;
				case 20:
					{
					alt4 = 5;
					}
					break;
				case TOKEN_LIKE:
					{
					alt4 = 6;
					}
					break;
				case TOKEN_AND:
					{
					alt4 = 7;
					}
					break;
				case TOKEN_OR:
					{
					alt4 = 8;
					}
					break;
				case TOKEN_IN:
					{
					alt4 = 9;
					}
					break;
				case TOKEN_NOT:
					{
					alt4 = 10;
					}
					break;
				case 16:
					{
					alt4 = 11;
					}
					break;
				default:
					NoViableAltException nvae_d4s0 =
						new NoViableAltException("", 4, 0, input, 1);

					DebugRecognitionException(nvae_d4s0);
					throw nvae_d4s0;
				}

			}
			finally
			{
				DebugExitDecision(4);
			}
			switch (alt4)
			{
			case 1:
				DebugEnterAlt(1);
				// D:\\deproject\\WhereExprTree.g:30:2: ^( '=' a= condOperand b= condOperand )
				{
				DebugLocation(30, 3);
				Match(input,21,Follow._21_in_condOp123); 

				Match(input, TokenTypes.Down, null); 
				DebugLocation(30, 7);
				PushFollow(Follow._condOperand_in_condOp129);
				a=condOperand();

				PopFollow();
				DebugLocation(30, 17);
				PushFollow(Follow._condOperand_in_condOp135);
				b=condOperand();

				PopFollow();


				Match(input, TokenTypes.Up, null); 
				DebugLocation(31, 4);
				result = parent.AppendEquals(a,b);
				}
				break;
			case 2:
				DebugEnterAlt(2);
				// D:\\deproject\\WhereExprTree.g:32:2: ^( '>' a= condOperand b= condOperand )
				{
				DebugLocation(32, 3);
				Match(input,22,Follow._22_in_condOp147); 

				Match(input, TokenTypes.Down, null); 
				DebugLocation(32, 7);
				PushFollow(Follow._condOperand_in_condOp153);
				a=condOperand();

				PopFollow();
				DebugLocation(32, 17);
				PushFollow(Follow._condOperand_in_condOp159);
				b=condOperand();

				PopFollow();


				Match(input, TokenTypes.Up, null); 
				DebugLocation(32, 31);
				result = parent.AppendGT(a,b);
				}
				break;
			case 3:
				DebugEnterAlt(3);
				// D:\\deproject\\WhereExprTree.g:34:2: ^( '>=' a= condOperand b= condOperand )
				{
				DebugLocation(34, 3);
				Match(input,23,Follow._23_in_condOp171); 

				Match(input, TokenTypes.Down, null); 
				DebugLocation(34, 7);
				PushFollow(Follow._condOperand_in_condOp177);
				a=condOperand();

				PopFollow();
				DebugLocation(34, 17);
				PushFollow(Follow._condOperand_in_condOp183);
				b=condOperand();

				PopFollow();


				Match(input, TokenTypes.Up, null); 
				DebugLocation(35, 4);
				result = parent.AppendGTE(a,b);
				}
				break;
			case 4:
				DebugEnterAlt(4);
				// D:\\deproject\\WhereExprTree.g:37:2: ^( '<' a= condOperand b= condOperand )
				{
				DebugLocation(37, 3);
				Match(input,19,Follow._19_in_condOp195); 

				Match(input, TokenTypes.Down, null); 
				DebugLocation(37, 7);
				PushFollow(Follow._condOperand_in_condOp201);
				a=condOperand();

				PopFollow();
				DebugLocation(37, 17);
				PushFollow(Follow._condOperand_in_condOp207);
				b=condOperand();

				PopFollow();


				Match(input, TokenTypes.Up, null); 
				DebugLocation(38, 4);
				result = parent.AppendLT(a,b);
				}
				break;
			case 5:
				DebugEnterAlt(5);
				// D:\\deproject\\WhereExprTree.g:40:2: ^( '<=' a= condOperand b= condOperand )
				{
				DebugLocation(40, 3);
				Match(input,20,Follow._20_in_condOp219); 

				Match(input, TokenTypes.Down, null); 
				DebugLocation(40, 7);
				PushFollow(Follow._condOperand_in_condOp225);
				a=condOperand();

				PopFollow();
				DebugLocation(40, 17);
				PushFollow(Follow._condOperand_in_condOp231);
				b=condOperand();

				PopFollow();


				Match(input, TokenTypes.Up, null); 
				DebugLocation(41, 4);
				result = parent.AppendLTE(a,b);
				}
				break;
			case 6:
				DebugEnterAlt(6);
				// D:\\deproject\\WhereExprTree.g:43:2: ^( TOKEN_LIKE a= condOperand x= stringOp )
				{
				DebugLocation(43, 3);
				Match(input,TOKEN_LIKE,Follow._TOKEN_LIKE_in_condOp243); 

				Match(input, TokenTypes.Down, null); 
				DebugLocation(43, 14);
				PushFollow(Follow._condOperand_in_condOp249);
				a=condOperand();

				PopFollow();
				DebugLocation(43, 24);
				PushFollow(Follow._stringOp_in_condOp255);
				x=stringOp();

				PopFollow();


				Match(input, TokenTypes.Up, null); 
				DebugLocation(44, 4);
				result = parent.AppendContainsLike(a, Util.UnescapeSqlString(x));
				}
				break;
			case 7:
				DebugEnterAlt(7);
				// D:\\deproject\\WhereExprTree.g:47:2: ^( TOKEN_AND a= condOp[$parent] )
				{
				DebugLocation(47, 3);
				Match(input,TOKEN_AND,Follow._TOKEN_AND_in_condOp268); 

				Match(input, TokenTypes.Down, null); 
				DebugLocation(47, 12);
				PushFollow(Follow._condOp_in_condOp274);
				a=condOp(parent);

				PopFollow();


				Match(input, TokenTypes.Up, null); 
				DebugLocation(48, 4);
				parent.SelectType(FilterQueryNodeType.AND);
				}
				break;
			case 8:
				DebugEnterAlt(8);
				// D:\\deproject\\WhereExprTree.g:50:2: ^( TOKEN_OR a= condOp[$parent] )
				{
				DebugLocation(50, 3);
				Match(input,TOKEN_OR,Follow._TOKEN_OR_in_condOp288); 

				Match(input, TokenTypes.Down, null); 
				DebugLocation(50, 11);
				PushFollow(Follow._condOp_in_condOp294);
				a=condOp(parent);

				PopFollow();


				Match(input, TokenTypes.Up, null); 
				DebugLocation(51, 4);
				parent.SelectType(FilterQueryNodeType.OR);
				}
				break;
			case 9:
				DebugEnterAlt(9);
				// D:\\deproject\\WhereExprTree.g:53:2: ^( TOKEN_IN a= inId[$parent] ( inSet[$a] )+ )
				{
				DebugLocation(53, 3);
				Match(input,TOKEN_IN,Follow._TOKEN_IN_in_condOp308); 

				Match(input, TokenTypes.Down, null); 
				DebugLocation(53, 14);
				PushFollow(Follow._inId_in_condOp314);
				inId2=inId(parent);

				PopFollow();
				DebugLocation(53, 23);
				// D:\\deproject\\WhereExprTree.g:53:23: ( inSet[$a] )+
				int cnt2 = 0;
				try { DebugEnterSubRule(2);
				while (true)
				{
					int alt2 = 2;
					try
					{
						int LA2_0 = input.LA(1);

						if ((LA2_0 == DOUBLE || LA2_0 == STRING))
						{
							alt2 = 1;
						}


					}
					finally
					{
						DebugExitDecision(2);
					}
					if (alt2 == 1)
					{
						DebugEnterAlt(1);
						// D:\\deproject\\WhereExprTree.g:53:23: inSet[$a]
						{
						DebugLocation(53, 23);
						PushFollow(Follow._inSet_in_condOp317);
						inSet(inId2);

						PopFollow();


						}
					}
					else
					{
						if (cnt2 >= 1)
							break;

						EarlyExitException eee2 = new EarlyExitException( 2, input );
						DebugRecognitionException(eee2);
						throw eee2;
					}
					cnt2++;
				}

				} finally { DebugExitSubRule(2); }


				Match(input, TokenTypes.Up, null); 
				DebugLocation(54, 4);
				result = inId2;
				}
				break;
			case 10:
				DebugEnterAlt(10);
				// D:\\deproject\\WhereExprTree.g:56:2: ^( TOKEN_NOT a= notInId[$parent] ( inSet[$a] )+ )
				{
				DebugLocation(56, 3);
				Match(input,TOKEN_NOT,Follow._TOKEN_NOT_in_condOp332); 

				Match(input, TokenTypes.Down, null); 
				DebugLocation(56, 15);
				PushFollow(Follow._notInId_in_condOp338);
				inId2=notInId(parent);

				PopFollow();
				DebugLocation(56, 27);
				// D:\\deproject\\WhereExprTree.g:56:27: ( inSet[$a] )+
				int cnt3 = 0;
				try { DebugEnterSubRule(3);
				while (true)
				{
					int alt3 = 2;
					try
					{
						int LA3_0 = input.LA(1);

						if ((LA3_0 == DOUBLE || LA3_0 == STRING))
						{
							alt3 = 1;
						}


					}
					finally
					{
						DebugExitDecision(3);
					}
					if (alt3 == 1)
					{
						DebugEnterAlt(1);
						// D:\\deproject\\WhereExprTree.g:56:27: inSet[$a]
						{
						DebugLocation(56, 27);
						PushFollow(Follow._inSet_in_condOp341);
						inSet(inId2);

						PopFollow();


						}
					}
					else
					{
						if (cnt3 >= 1)
							break;

						EarlyExitException eee3 = new EarlyExitException( 3, input );
						DebugRecognitionException(eee3);
						throw eee3;
					}
					cnt3++;
				}

				} finally { DebugExitSubRule(3); }


				Match(input, TokenTypes.Up, null); 
				DebugLocation(57, 4);
				result = inId2;
				}
				break;
			case 11:
				DebugEnterAlt(11);
				// D:\\deproject\\WhereExprTree.g:59:2: ^( '(' conditionClause[$parent] )
				{
				DebugLocation(59, 3);
				Match(input,16,Follow._16_in_condOp356); 

				Match(input, TokenTypes.Down, null); 
				DebugLocation(59, 7);
				PushFollow(Follow._conditionClause_in_condOp358);
				conditionClause(parent);

				PopFollow();


				Match(input, TokenTypes.Up, null); 

				}
				break;

			}
		}
		catch (RecognitionException re) {
			ReportError(re);
			Recover(input, re);
		}
		finally {
		}
		return result;
	}
	// $ANTLR end "condOp"


	// $ANTLR start "condOperand"
	// D:\\deproject\\WhereExprTree.g:62:1: condOperand returns [FilterQueryNode result] : ( ^( ID ( condOperand )* ) | ID | DOUBLE | STRING );
	[GrammarRule("condOperand")]
	private FilterQueryNode condOperand()
	{
		FilterQueryNode result = null;

		CommonTree ID3 = default(CommonTree);
		CommonTree ID4 = default(CommonTree);
		CommonTree DOUBLE5 = default(CommonTree);
		CommonTree STRING6 = default(CommonTree);
		FilterQueryNode b_condOperand7 = default(FilterQueryNode);

		try {
			// D:\\deproject\\WhereExprTree.g:66:52: ( ^( ID ( condOperand )* ) | ID | DOUBLE | STRING )
			int alt6 = 4;
			try
			{
				int LA6_0 = input.LA(1);

				if ((LA6_0 == ID))
				{
					int LA6_1 = input.LA(2);

					if ((LA6_1 == TokenTypes.Down))
					{
						alt6 = 1;
					}
					else if (((LA6_1 >= TokenTypes.Up && LA6_1 <= DOUBLE) || LA6_1 == ID || LA6_1 == STRING))
					{
						alt6 = 2;
					}
					else
					{
						NoViableAltException nvae_d6s1 =
							new NoViableAltException("", 6, 1, input, 2);

						DebugRecognitionException(nvae_d6s1);
						throw nvae_d6s1;
					}
				}
				else if ((LA6_0 == DOUBLE))
				{
					alt6 = 3;
				}
				else if ((LA6_0 == STRING))
				{
					alt6 = 4;
				}
				else
				{
					NoViableAltException nvae_d6s0 =
						new NoViableAltException("", 6, 0, input, 1);

					DebugRecognitionException(nvae_d6s0);
					throw nvae_d6s0;
				}
			}
			finally
			{
				DebugExitDecision(6);
			}
			switch (alt6)
			{
			case 1:
				DebugEnterAlt(1);
				// D:\\deproject\\WhereExprTree.g:67:3: ^( ID ( condOperand )* )
				{
				DebugLocation(67, 5);
				ID3=(CommonTree)Match(input,ID,Follow._ID_in_condOperand384); 

				List<FilterQueryNode> p = new List<FilterQueryNode>();

				if ( input.LA(1) == TokenTypes.Down )
				{
					Match(input, TokenTypes.Down, null); 
					DebugLocation(68, 9);
					// D:\\deproject\\WhereExprTree.g:68:9: ( condOperand )*
					try { DebugEnterSubRule(4);
					while (true)
					{
						int alt4 = 2;
						try
						{
							int LA4_0 = input.LA(1);

							if ((LA4_0 == DOUBLE || LA4_0 == ID || LA4_0 == STRING))
							{
								alt4 = 1;
							}


						}
						finally
						{
							DebugExitDecision(4);
						}
						if ( alt4 != 1 )
							break;

						DebugEnterAlt(1);
						// D:\\deproject\\WhereExprTree.g:70:10: condOperand
						{
						DebugLocation(70, 12);
						PushFollow(Follow._condOperand_in_condOperand393);
						b_condOperand7=condOperand();

						PopFollow();

						p.Add(b_condOperand7);

						}
					}

					} finally { DebugExitSubRule(4); }


					Match(input, TokenTypes.Up, null); 
				}
				DebugLocation(73, 6);
				var name = ID3 != null ? ID3.Text : null;

				var val = "";
				System.Console.WriteLine("Function ID: " + name + " params: " + p.Count);
				if ( name.ToLower() == "to_date" )
				{				    
				    if (p.Count >= 1)
				       val = "" + p[0].Value;
				}
				else if ( name.ToLower() == "date_format" )
				{
				    if (p.Count >= 1)
				       val = "" + p[0].Value;
				}
				else if ( name.ToLower() == "convert" && p.Count >= 2)
				{
				    val = "" + p[1].Value;
				}
				result = FilterQueryNode.CreateDate(val);                
				}
				break;
			case 2:
				DebugEnterAlt(2);
				// D:\\deproject\\WhereExprTree.g:93:5: ID
				{
				DebugLocation(93, 5);
				ID4=(CommonTree)Match(input,ID,Follow._ID_in_condOperand410); 
				DebugLocation(93, 8);
				result = FilterQueryNode.CreateField(ID4 != null ? ID4.Text : null);
				}
				break;
			case 3:
				DebugEnterAlt(3);
				// D:\\deproject\\WhereExprTree.g:94:5: DOUBLE
				{
				DebugLocation(94, 5);
				DOUBLE5=(CommonTree)Match(input,DOUBLE,Follow._DOUBLE_in_condOperand421); 
				DebugLocation(94, 11);
				result = FilterQueryNode.CreateNumber(DOUBLE5 != null ? DOUBLE5.Text : null);
				}
				break;
			case 4:
				DebugEnterAlt(4);
				// D:\\deproject\\WhereExprTree.g:95:5: STRING
				{
				DebugLocation(95, 5);
				STRING6=(CommonTree)Match(input,STRING,Follow._STRING_in_condOperand432); 
				DebugLocation(95, 12);
				result = FilterQueryNode.CreateStringEscaped(STRING6 != null ? STRING6.Text : null);
				}
				break;

			}
		}
		catch (RecognitionException re) {
			ReportError(re);
			Recover(input, re);
		}
		finally {
		}
		return result;
	}
	// $ANTLR end "condOperand"


	// $ANTLR start "inId"
	// D:\\deproject\\WhereExprTree.g:97:1: inId[FilterQueryNodeMultiOp parent] returns [FilterQueryNodeMulti result] : ID ;
	[GrammarRule("inId")]
	private FilterQueryNodeMulti inId(FilterQueryNodeMultiOp parent)
	{
		FilterQueryNodeMulti result = null;

		CommonTree ID7 = default(CommonTree);

		try {
			// D:\\deproject\\WhereExprTree.g:97:112: ( ID )
			// D:\\deproject\\WhereExprTree.g:98:2: ID
			{
			DebugLocation(98, 2);
			ID7=(CommonTree)Match(input,ID,Follow._ID_in_inId455); 
			DebugLocation(98, 5);
			result = parent.AppendIn(FilterQueryNode.CreateField(ID7 != null ? ID7.Text : null));
			}

		}
		catch (RecognitionException re) {
			ReportError(re);
			Recover(input, re);
		}
		finally {
		}
		return result;
	}
	// $ANTLR end "inId"


	// $ANTLR start "notInId"
	// D:\\deproject\\WhereExprTree.g:100:1: notInId[FilterQueryNodeMultiOp parent] returns [FilterQueryNodeMulti result] : ID ;
	[GrammarRule("notInId")]
	private FilterQueryNodeMulti notInId(FilterQueryNodeMultiOp parent)
	{
		FilterQueryNodeMulti result = null;

		CommonTree ID8 = default(CommonTree);

		try {
			// D:\\deproject\\WhereExprTree.g:100:115: ( ID )
			// D:\\deproject\\WhereExprTree.g:101:2: ID
			{
			DebugLocation(101, 2);
			ID8=(CommonTree)Match(input,ID,Follow._ID_in_notInId478); 
			DebugLocation(101, 5);
			result = parent.AppendNotIn(FilterQueryNode.CreateField(ID8 != null ? ID8.Text : null));
			}

		}
		catch (RecognitionException re) {
			ReportError(re);
			Recover(input, re);
		}
		finally {
		}
		return result;
	}
	// $ANTLR end "notInId"


	// $ANTLR start "inSet"
	// D:\\deproject\\WhereExprTree.g:104:1: inSet[FilterQueryNodeMulti parent] returns [FilterQueryNode result] : ( DOUBLE | STRING );
	[GrammarRule("inSet")]
	private FilterQueryNode inSet(FilterQueryNodeMulti parent)
	{
		FilterQueryNode result = null;

		CommonTree DOUBLE9 = default(CommonTree);
		CommonTree STRING10 = default(CommonTree);

		try {
			// D:\\deproject\\WhereExprTree.g:104:116: ( DOUBLE | STRING )
			int alt7 = 2;
			try
			{
				int LA7_0 = input.LA(1);

				if ((LA7_0 == DOUBLE))
				{
					alt7 = 1;
				}
				else if ((LA7_0 == STRING))
				{
					alt7 = 2;
				}
				else
				{
					NoViableAltException nvae_d7s0 =
						new NoViableAltException("", 7, 0, input, 1);

					DebugRecognitionException(nvae_d7s0);
					throw nvae_d7s0;
				}
			}
			finally
			{
				DebugExitDecision(7);
			}
			switch (alt7)
			{
			case 1:
				DebugEnterAlt(1);
				// D:\\deproject\\WhereExprTree.g:105:2: DOUBLE
				{
				DebugLocation(105, 2);
				DOUBLE9=(CommonTree)Match(input,DOUBLE,Follow._DOUBLE_in_inSet502); 
				DebugLocation(105, 8);
				result = FilterQueryNode.CreateNumber(DOUBLE9 != null ? DOUBLE9.Text : null);
				DebugLocation(105, 57);
				parent.Nodes.Add(result);
				}
				break;
			case 2:
				DebugEnterAlt(2);
				// D:\\deproject\\WhereExprTree.g:106:5: STRING
				{
				DebugLocation(106, 5);
				STRING10=(CommonTree)Match(input,STRING,Follow._STRING_in_inSet513); 
				DebugLocation(106, 12);
				result = FilterQueryNode.CreateStringEscaped(STRING10 != null ? STRING10.Text : null);
				DebugLocation(106, 64);
				parent.Nodes.Add(result);
				}
				break;

			}
		}
		catch (RecognitionException re) {
			ReportError(re);
			Recover(input, re);
		}
		finally {
		}
		return result;
	}
	// $ANTLR end "inSet"


	// $ANTLR start "stringOp"
	// D:\\deproject\\WhereExprTree.g:108:1: stringOp returns [string result] : STRING ;
	[GrammarRule("stringOp")]
	private string stringOp()
	{
		string result = null;

		CommonTree STRING11 = default(CommonTree);

		try {
			// D:\\deproject\\WhereExprTree.g:109:3: ( STRING )
			// D:\\deproject\\WhereExprTree.g:109:5: STRING
			{
			DebugLocation(109, 5);
			STRING11=(CommonTree)Match(input,STRING,Follow._STRING_in_stringOp535); 
			DebugLocation(109, 12);
			result = STRING11 != null ? STRING11.Text : null;
			}

		}
		catch (RecognitionException re) {
			ReportError(re);
			Recover(input, re);
		}
		finally {
		}
		return result;
	}
	// $ANTLR end "stringOp"

	#region Follow sets
	private static class Follow {
		public static readonly BitSet _conditionClause_in_startConditionClause71 = new BitSet(new ulong[]{0x0000000000000002UL});
		public static readonly BitSet _condOp_in_conditionClause95 = new BitSet(new ulong[]{0x0000000000F97C02UL});
		public static readonly BitSet _21_in_condOp123 = new BitSet(new ulong[]{0x0000000000000004UL});
		public static readonly BitSet _condOperand_in_condOp129 = new BitSet(new ulong[]{0x0000000000000250UL});
		public static readonly BitSet _condOperand_in_condOp135 = new BitSet(new ulong[]{0x0000000000000008UL});
		public static readonly BitSet _22_in_condOp147 = new BitSet(new ulong[]{0x0000000000000004UL});
		public static readonly BitSet _condOperand_in_condOp153 = new BitSet(new ulong[]{0x0000000000000250UL});
		public static readonly BitSet _condOperand_in_condOp159 = new BitSet(new ulong[]{0x0000000000000008UL});
		public static readonly BitSet _23_in_condOp171 = new BitSet(new ulong[]{0x0000000000000004UL});
		public static readonly BitSet _condOperand_in_condOp177 = new BitSet(new ulong[]{0x0000000000000250UL});
		public static readonly BitSet _condOperand_in_condOp183 = new BitSet(new ulong[]{0x0000000000000008UL});
		public static readonly BitSet _19_in_condOp195 = new BitSet(new ulong[]{0x0000000000000004UL});
		public static readonly BitSet _condOperand_in_condOp201 = new BitSet(new ulong[]{0x0000000000000250UL});
		public static readonly BitSet _condOperand_in_condOp207 = new BitSet(new ulong[]{0x0000000000000008UL});
		public static readonly BitSet _20_in_condOp219 = new BitSet(new ulong[]{0x0000000000000004UL});
		public static readonly BitSet _condOperand_in_condOp225 = new BitSet(new ulong[]{0x0000000000000250UL});
		public static readonly BitSet _condOperand_in_condOp231 = new BitSet(new ulong[]{0x0000000000000008UL});
		public static readonly BitSet _TOKEN_LIKE_in_condOp243 = new BitSet(new ulong[]{0x0000000000000004UL});
		public static readonly BitSet _condOperand_in_condOp249 = new BitSet(new ulong[]{0x0000000000000200UL});
		public static readonly BitSet _stringOp_in_condOp255 = new BitSet(new ulong[]{0x0000000000000008UL});
		public static readonly BitSet _TOKEN_AND_in_condOp268 = new BitSet(new ulong[]{0x0000000000000004UL});
		public static readonly BitSet _condOp_in_condOp274 = new BitSet(new ulong[]{0x0000000000000008UL});
		public static readonly BitSet _TOKEN_OR_in_condOp288 = new BitSet(new ulong[]{0x0000000000000004UL});
		public static readonly BitSet _condOp_in_condOp294 = new BitSet(new ulong[]{0x0000000000000008UL});
		public static readonly BitSet _TOKEN_IN_in_condOp308 = new BitSet(new ulong[]{0x0000000000000004UL});
		public static readonly BitSet _inId_in_condOp314 = new BitSet(new ulong[]{0x0000000000000210UL});
		public static readonly BitSet _inSet_in_condOp317 = new BitSet(new ulong[]{0x0000000000000218UL});
		public static readonly BitSet _TOKEN_NOT_in_condOp332 = new BitSet(new ulong[]{0x0000000000000004UL});
		public static readonly BitSet _notInId_in_condOp338 = new BitSet(new ulong[]{0x0000000000000210UL});
		public static readonly BitSet _inSet_in_condOp341 = new BitSet(new ulong[]{0x0000000000000218UL});
		public static readonly BitSet _16_in_condOp356 = new BitSet(new ulong[]{0x0000000000000004UL});
		public static readonly BitSet _conditionClause_in_condOp358 = new BitSet(new ulong[]{0x0000000000000008UL});
		public static readonly BitSet _ID_in_condOperand384 = new BitSet(new ulong[]{0x0000000000000004UL});
		public static readonly BitSet _condOperand_in_condOperand393 = new BitSet(new ulong[]{0x0000000000000258UL});
		public static readonly BitSet _ID_in_condOperand410 = new BitSet(new ulong[]{0x0000000000000002UL});
		public static readonly BitSet _DOUBLE_in_condOperand421 = new BitSet(new ulong[]{0x0000000000000002UL});
		public static readonly BitSet _STRING_in_condOperand432 = new BitSet(new ulong[]{0x0000000000000002UL});
		public static readonly BitSet _ID_in_inId455 = new BitSet(new ulong[]{0x0000000000000002UL});
		public static readonly BitSet _ID_in_notInId478 = new BitSet(new ulong[]{0x0000000000000002UL});
		public static readonly BitSet _DOUBLE_in_inSet502 = new BitSet(new ulong[]{0x0000000000000002UL});
		public static readonly BitSet _STRING_in_inSet513 = new BitSet(new ulong[]{0x0000000000000002UL});
		public static readonly BitSet _STRING_in_stringOp535 = new BitSet(new ulong[]{0x0000000000000002UL});
	}
	#endregion
}
} // namespace WhereExpr
