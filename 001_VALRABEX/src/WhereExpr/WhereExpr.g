// SQL WHERE condition grammar; its AST is walked by WhereExprTree.cs
grammar WhereExpr;

options {
	language=CSharp3;
	output=AST;
}

@lexer::namespace {WhereExpr}
@parser::namespace {WhereExpr}

public startWhereCondition
	: conditionList EOF!
	;

// a flat list: the first condition, then each later one under its connector
conditionList
	: condition connected*
	;

connected
	: (TOKEN_AND^ | TOKEN_OR^) condition
	;

condition
	: '('^ conditionList ')'!
	| ID TOKEN_IN^ valueList
	| ID TOKEN_NOT^ TOKEN_IN! valueList
	| operand (('='^ | '>'^ | '>='^ | '<'^ | '<='^) operand | TOKEN_LIKE^ STRING)
	;

valueList
	: '('! inValue (','! inValue)* ')'!
	;

inValue
	: DOUBLE
	| STRING
	;

operand
	: ID^ '('! (operand (','! operand)*)? ')'!
	| ID
	| DOUBLE
	| STRING
	;

TOKEN_AND : ('A'|'a') ('N'|'n') ('D'|'d') ;
TOKEN_OR : ('O'|'o') ('R'|'r') ;
TOKEN_IN : ('I'|'i') ('N'|'n') ;
TOKEN_NOT : ('N'|'n') ('O'|'o') ('T'|'t') ;
TOKEN_LIKE : ('L'|'l') ('I'|'i') ('K'|'k') ('E'|'e') ;

ID : SIMPLE_LETTER IDCHAR* ;

DOUBLE : '-'? ('0'..'9')+ ('.' ('0'..'9')+)? ;

STRING : '\'' (ESC_SEQ | ~('\'' | '\\'))* '\'' ;

WS : (' ' | '\t' | '\r' | '\n')+ { $channel = Hidden; } ;

fragment SIMPLE_LETTER : 'a'..'z' | 'A'..'Z' | '_' ;

fragment IDCHAR : SIMPLE_LETTER | '0'..'9' | '.' ;

fragment ESC_SEQ : '\'\'' | '\\' . ;
