/*
 * Renders a comparison between one field and one value as SQL. The predicate type picks the
 * operator; the text-matching types wrap the escaped value in % wildcards and get an ESCAPE
 * clause, while the others pass the value unchanged. The value always travels as a context
 * parameter, never inline in the SQL text.
 */
using System.Linq;
using Enterprise.Backup.MetadataStore.MetadataFiltering;
using Enterprise.Common;
using Enterprise.Common.Collections;

namespace Enterprise.Backup.MetadataStore.Internal.DataAccessLayer.SqlServerCode.Filtering
{
	internal sealed class BinaryPredicateExpressionProcessor : FieldPredicateExpressionProcessor<BinaryPredicate>
	{
		protected override SqlExpressionDescription GenerateSqlFilter( BinaryPredicate predicate, SqlGenerationContext context )
		{
			string predicateType;
			object parameter;
			// Each case sets both the operator and the value to bind; an unknown type throws.
			switch( predicate.PredicateType )
			{
				case BinaryPredicateTypes.IsEqualTo:
					predicateType = "=";
					parameter = predicate.Parameter;
					break;
				case BinaryPredicateTypes.IsNotEqualTo:
					predicateType = "<>";
					parameter = predicate.Parameter;
					break;
				case BinaryPredicateTypes.Includes:
					predicateType = "LIKE";
					// Example: "50%" becomes "%50\%%", so the caller's % is matched literally and
					// only the outer ones act as wildcards.
					parameter = "%" + EscapeSpecialSymbols( predicate.Parameter ) + "%";
					break;
				case BinaryPredicateTypes.DoesNotInclude:
					predicateType = "NOT LIKE";
					parameter = "%" + EscapeSpecialSymbols( predicate.Parameter ) + "%";
					break;
				case BinaryPredicateTypes.BeginsFromLine:
					predicateType = "LIKE";
					parameter = EscapeSpecialSymbols( predicate.Parameter ) + "%";
					break;
				case BinaryPredicateTypes.EndsWithLine:
					predicateType = "LIKE";
					parameter = "%" + EscapeSpecialSymbols( predicate.Parameter );
					break;
				case BinaryPredicateTypes.IsGreater:
					predicateType = ">";
					parameter = predicate.Parameter;
					break;
				case BinaryPredicateTypes.IsGreaterOrEqual:
					predicateType = ">=";
					parameter = predicate.Parameter;
					break;
				case BinaryPredicateTypes.IsLess:
					predicateType = "<";
					parameter = predicate.Parameter;
					break;
				case BinaryPredicateTypes.IsLessOrEqual:
					predicateType = "<=";
					parameter = predicate.Parameter;
					break;
				default:
					throw new InvalidEnumValueException( predicate.PredicateType );
			}

			var parameterName = context.CreateParameter( parameter );

			// Result shape: "(<prefix>.[Field] LIKE <param> ESCAPE '\')" for the four LIKE types,
			// and "(<prefix>.[Field] >= <param>)" and the like for the rest.
			return new SqlExpressionDescription(
				string.Format( "({0} {1} {2}{3})",
				               GetFieldReference( predicate, context ),
				               predicateType,
				               parameterName,
				               _likePredicateTypes.Contains( predicate.PredicateType ) ? EscapeClause : string.Empty ), context.Parameters );
		}

		private static string EscapeSpecialSymbols( object parameter )
		{
			var result = parameter.ToString();
			var symbols = new[] {"%", "_", "[", "]",};
			// The backslash is doubled first; if this ran after the loop, it would also double the
			// backslashes the loop inserts. Example: "a\_b" gives "a\\\_b".
			result = result.Replace( EscapeSymbol, EscapeSymbol + EscapeSymbol );
			symbols.ForEach( symbol => result = result.Replace( symbol, EscapeSymbol + symbol ) );
			return result;
		}

		private const string EscapeSymbol = "\\";
		private const string EscapeClause = " ESCAPE '" + EscapeSymbol + "'";
		/// <summary>
		/// Types whose SQL needs the ESCAPE clause; keep this list in step with the LIKE cases of
		/// the switch.
		/// </summary>
		private readonly BinaryPredicateTypes[] _likePredicateTypes = {BinaryPredicateTypes.Includes, BinaryPredicateTypes.DoesNotInclude, BinaryPredicateTypes.BeginsFromLine, BinaryPredicateTypes.EndsWithLine,};
	}
}
