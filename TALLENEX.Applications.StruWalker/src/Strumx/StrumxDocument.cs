using System;
using System.Collections.Generic;
using StrumxCommon.ObjectModel.Interfaces;
using StrumxGeometry.Collections.Interfaces;
using StrumxGeometry.Interfaces;
using StrumxGLTF.Version2.Specification.Interfaces;

namespace StrumxDocument.Interfaces
{
    /// <summary>A named, distinct part of a document.</summary>
    public interface IDocumentElement : IDistinct<Guid>
    {
    }

    public interface IReadOnlyDocumentElement : IDocumentElement
    {
    }

    public interface IStrumxComponent
    {
    }

    public interface IModelElement : IDocumentElement
    {
    }

    /// <summary>One attribute: its name and value.</summary>
    public interface IAttribute
    {
        string Name { get; }

        object Value { get; }
    }

    /// <summary>The attributes of a decorated element.</summary>
    public interface IAttributeSet : IReadOnlyCollection<IAttribute>
    {
    }

    public interface IDecorated
    {
        IAttributeSet Attributes { get; }
    }

    public interface IDocument
    {
    }

    public interface IModel
    {
    }

    public interface IContractMarkElement : IModelElement, IDecorated
    {
    }

    /// <summary>A part of a contract mark.</summary>
    public interface IContractMarkItem : IContractMarkElement
    {
    }

    /// <summary>A contract mark: the contract marks and items under it.</summary>
    public interface IContractMark : IContractMarkElement, IReadOnlyCollection<IContractMarkElement>
    {
    }

    /// <summary>The mesh and material of a contract mark item.</summary>
    public interface IContractMarkItemGeometry : IDocumentElement
    {
        IReadOnlyTriangleCollection<IReadOnlyCoordinate3D> Mesh { get; }

        IMaterial Material { get; }
    }

    /// <summary>A read-only collection of document elements.</summary>
    public interface IReadOnlyDocumentElementCollection<out TElement, TIndex> : IReadOnlyCollection<TElement> where TElement : IDocumentElement
    {
    }
}
