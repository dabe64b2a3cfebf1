/*
 * A member-lookup binder that carries an AttributeDefinition with a case-sensitive member name.
 * When lookup fails, it returns any error suggestion given, otherwise an expression that throws
 * MissingMemberException naming the member, restricted to the target's runtime type.
 */
using System;
using System.Dynamic;
using System.Linq.Expressions;

namespace TALLENEX.Applications.StruWalker.Controls
{
    internal sealed class PropertyMemberBinder : GetMemberBinder
	{
        internal AttributeDefinition Definition { get; set; }

        internal PropertyMemberBinder(string name, AttributeDefinition definition)
            : base(name, false)
		{
			Definition = definition;
		}

        public override DynamicMetaObject FallbackGetMember(DynamicMetaObject target, DynamicMetaObject errorSuggestion)
        {
            if (errorSuggestion != null)
                return errorSuggestion;

            return new DynamicMetaObject(
                Expression.Throw(
                    Expression.New(typeof(MissingMemberException).GetConstructor(new[] { typeof(string) }), Expression.Constant(Name)),
                    ReturnType),
                BindingRestrictions.GetTypeRestriction(target.Expression, target.LimitType));
        }
    }
}
