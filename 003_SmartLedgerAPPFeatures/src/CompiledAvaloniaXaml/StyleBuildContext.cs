using System;
using System.Collections.Generic;
using Avalonia.Controls;
using Avalonia.Data.Core;
using Avalonia.Markup.Xaml;
using Avalonia.Markup.Xaml.XamlIl.Runtime;
using Avalonia.Styling;

namespace CompiledAvaloniaXaml;

/// <summary>
/// The service provider the C# style sheets build with: the parent stack, root object, name scope
/// and target property that StaticResource, DynamicResource and the deferred templates ask for.
/// It has its own name because the XAML compiler emits a XamlIlContext of its own into this
/// assembly.
/// </summary>
public static class StyleBuildContext
{
    /// <summary>
    /// Static services handed to every context; these sheets need none beyond the ones the
    /// context itself answers.
    /// </summary>
    public static readonly object Singleton = new();

    private static readonly ClrPropertyInfo SetterValue = new(
        nameof(Setter.Value), o => ((Setter)o).Value, (o, v) => ((Setter)o).Value = v, typeof(object));

    /// <summary>The property a resource extension provides a setter's value for: Setter.Value.</summary>
    public static object SetterValueProperty() => SetterValue;

    public sealed class Context<TRoot> : IServiceProvider, IAvaloniaXamlIlParentStackProvider, IRootObjectProvider, IProvideValueTarget, IUriContext
    {
        private readonly IServiceProvider? _parentServices;
        private readonly object[] _staticProviders;
        private readonly List<object> _stack = new();

        public Context(IServiceProvider? parentServices, object[] staticProviders, string baseUri)
        {
            _parentServices = parentServices;
            _staticProviders = staticProviders;
            BaseUri = new Uri(baseUri);
        }

        public TRoot? RootObject { get; set; }
        public object? IntermediateRoot { get; set; }
        public object? ProvideTargetProperty { get; set; }
        public INameScope AvaloniaNameScope { get; } = new NameScope();
        public Uri BaseUri { get; set; }

        public void PushParent(object parent) => _stack.Add(parent);

        public void PopParent() => _stack.RemoveAt(_stack.Count - 1);

        /// <summary>Innermost first, then the parents of the provider that started the build.</summary>
        public IEnumerable<object> Parents
        {
            get
            {
                for (var i = _stack.Count - 1; i >= 0; i--)
                    yield return _stack[i];
                if (_parentServices?.GetService(typeof(IAvaloniaXamlIlParentStackProvider)) is IAvaloniaXamlIlParentStackProvider outer)
                    foreach (var parent in outer.Parents)
                        yield return parent;
            }
        }

        object IRootObjectProvider.RootObject => RootObject!;
        object IRootObjectProvider.IntermediateRootObject => IntermediateRoot ?? RootObject!;
        object IProvideValueTarget.TargetObject => _stack.Count > 0 ? _stack[^1] : RootObject!;
        object IProvideValueTarget.TargetProperty => ProvideTargetProperty!;

        public object? GetService(Type serviceType)
        {
            if (serviceType == typeof(INameScope))
                return AvaloniaNameScope;
            if (serviceType == typeof(IAvaloniaXamlIlParentStackProvider) || serviceType == typeof(IRootObjectProvider)
                || serviceType == typeof(IProvideValueTarget) || serviceType == typeof(IUriContext))
                return this;
            foreach (var provider in _staticProviders)
                if (serviceType.IsInstanceOfType(provider))
                    return provider;
            return _parentServices?.GetService(serviceType);
        }
    }
}
