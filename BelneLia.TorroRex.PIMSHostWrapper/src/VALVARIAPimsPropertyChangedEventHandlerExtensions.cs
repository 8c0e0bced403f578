using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Reflection;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
  /// <summary>
  /// This class contains the Extensions of <see cref="PropertyChangedEventHandler"/>
  /// </summary>
  public static class VALVARIAPimsPropertyChangedEventHandlerExtensions
  {
    /// <summary>
    /// The extension for notifying change.
    /// </summary>
    /// <param name="handler">The handler as extending object.</param>
    /// <param name="sender">The instance that owns the property that changed.</param>
    /// <param name="expression">The lambda expression to get the name of the property that changed.</param>
    public static void Notify(this PropertyChangedEventHandler handler, Object sender, Expression<Func<String>> expression)
    {
      // Raises PropertyChanged with the name taken from a lambda such as () => Name. It does
      // nothing when there are no subscribers or when the body is not a member access, e.g. () =>
      // "Name".
      if (handler == null)
        return;
      if (expression == null)
        return;
      if (expression.Body == null)
        return;
      var memberExpression = expression.Body as MemberExpression;
      if (memberExpression == null)
        return;
      MemberInfo member = memberExpression.Member;
      if (member == null)
        return;
      var propertyName = member.Name;
      if (String.IsNullOrEmpty(propertyName))
        return;
      handler(sender, new PropertyChangedEventArgs(propertyName));
    }
  }
}
