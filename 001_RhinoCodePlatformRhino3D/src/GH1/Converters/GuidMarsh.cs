/*
 * Resolves Guids to geometry held in a ProxyDocument and hands back Rhino-side values for script
 * parameters. Cast routes each input by its type: a Guid or Guid string is looked up in the
 * proxy's object table, while lists, dictionaries, data trees and structures are rebuilt with each
 * element resolved the same way. Anything that cannot be resolved passes through unchanged, so
 * Cast always reports success. When an inner converter is supplied, each resolved geometry is also
 * run through it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Grasshopper;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;

using Rhino;

using Rhino.Runtime.Code.Execution;

using RhinoCodePlatform.Rhino3D.GH1.Legacy;

namespace RhinoCodePlatform.Rhino3D.GH1.Converters;

/// <summary>
/// Converts guids into Rhino objects.
/// </summary>
public sealed class GuidMarsh : ParamValueConverter
{
	static readonly Guid s_id = new Guid("439032f0-578a-4715-b44b-a1a36a4580f0");
	readonly ProxyDocument _proxy;
	readonly IParamValueConverter _converter;
	readonly bool _hasConverter;

	public override Type TargetType { get; protected set; } = typeof(Rhino.DocObjects.RhinoObject);

	public GuidMarsh(ProxyDocument proxy)
		: base(new ParamConverterIdentity(s_id, "Guid Marshaller", "teltera.gh1.grasshopper"),
			   "Data Structures", "Marshalls guids into Rhino objects")
	{
		if (proxy == null)
            throw new ArgumentNullException(nameof(proxy));
        _proxy = proxy;
	}

	public GuidMarsh(ProxyDocument proxy, IParamValueConverter converter)
		: this(proxy)
	{
		_converter = converter;
		_hasConverter = true;
	}

	public override bool Cast(object data, out object target)
	{
		return Cast(Grasshopper.Instances.ActiveRhinoDoc, data, out target);
	}

	/// <summary>
	/// The case order matters: string is tested before IEnumerable so that it is not walked as a
	/// sequence of chars, and IDictionary comes before IEnumerable so that its keys and values are
	/// resolved rather than its entries.
	/// </summary>
	bool Cast(Rhino.RhinoDoc doc, object data, out object target)
	{
		target = data;

		switch (data)
		{
			case ProxyDocument proxy:
                // Automatically convert back to geometry
				var geometry = proxy.Objects.Geometries.OfType<Rhino.Geometry.GeometryBase>().ToArray();
				// Clearing has a side effect: the proxy passed in loses its objects once their
				// geometry has been copied into the array.
				proxy.Objects.Clear();
				target = geometry;
				break;
			case Guid guid:
				if (TryMarsh(doc, guid, out object resolved))
					target = resolved;
				break;
			case string str:
				if (Guid.TryParse(str, out Guid marshableId) && TryMarsh(doc, marshableId, out object marshable))
					target = marshable;
				break;
			case IGH_Structure structure:
				target = MarshStructure(doc, structure);
				break;
			case IGH_DataTree dataTree:
				target = MarshTree(doc, dataTree);
				break;
			case IDictionary dictionary:
				target = MarshDictionary(doc, dictionary);
				break;
			case IEnumerable enumerable:
				target = MarshEnumerable(doc, enumerable);
				break;
		}

		return true;
	}

	/// <summary>
	/// Looks up only the proxy supplied at construction; the doc argument is not read here. It
	/// returns false when the id is unknown or when the result ends up null.
	/// </summary>
	bool TryMarsh(Rhino.RhinoDoc doc, Guid id, out object output)
	{
		output = null;

		var proxy      = _proxy.Objects.Find(id);
		if (proxy == null)
			return false;
		output         = proxy.GhGeometry;

		if (TryConvert(output, out var converted))
			output = converted;

		return output != null;
	}

	IEnumerable<object> MarshEnumerable(Rhino.RhinoDoc doc, IEnumerable enumerable)
	{
		var list = new List<object>();
		foreach (var item in enumerable)
		{
			// Cast always returns true, so every Guid item goes through Cast; one with no match is
			// added as a plain Guid, and that includes an unwrapped GH_Guid.
			if (item is Guid guid && Cast(doc, guid, out object resolved))
				list.Add(resolved);
			else if (item is GH_Guid ghGuid && Cast(doc, ghGuid.Value, out resolved))
				list.Add(resolved);
			else
				list.Add(item);
		}
		return list;
	}

	IDictionary<object, object> MarshDictionary(Rhino.RhinoDoc doc, IDictionary dictionary)
	{
		var dict = new Dictionary<object, object>();
		foreach (object key in dictionary.Keys)
		{
            object k = key;
			var v = dictionary[k];
			if (Cast(doc, k, out object resolvedKey))
				k = resolvedKey;
			// Entries whose resolved key is null are dropped. If two keys resolve to equal
			// objects, the later value overwrites the earlier one.
			if (k != null)
			{
				if (Cast(doc, v, out object resolvedValue))
					v = resolvedValue;
				dict[k] = v;
			}
		}
		return dict;
	}

	IGH_Structure MarshStructure(Rhino.RhinoDoc doc, IGH_Structure structure)
	{
		var type = structure.GetType();
		// Only Guid structures are rebuilt; each item is wrapped in GH_ObjectWrapper on its
		// original path, and every other structure is returned as is.
		if (typeof(GH_Structure<GH_Guid>).IsAssignableFrom(type))
		{
			var output = new GH_Structure<IGH_Goo>();
			var guids  = (GH_Structure<GH_Guid>)structure;
			for (int i = 0; i < guids.PathCount; i++)
			{
				var path          = guids.get_Path(i);
				var guidList      = guids.get_DataList(i);

				foreach (var item in MarshEnumerable(doc, guidList))
					output.Append(new GH_ObjectWrapper(item), path);
			}
			return output;
		}
		return structure;
	}

	IGH_DataTree MarshTree(Rhino.RhinoDoc doc, IGH_DataTree dataTree)
	{
		var type = dataTree.GetType();
		if (typeof(DataTree<object>).IsAssignableFrom(type))
		{
			var output = new DataTree<object>();
			var tree   = (DataTree<object>)dataTree;
			for (int i = 0; i < tree.BranchCount; i++)
			{
				var path       = tree.Path(i);
				var branchList = tree.Branch(i);
				output.AddRange(MarshEnumerable(doc, branchList), path);
			}
			return output;
		}
		return dataTree;
	}

	bool TryConvert(object value, out object converted)
	{
		converted = null;
		// Without an inner converter the geometry from TryMarsh is kept as it is.
		if (_hasConverter)
		{
			if (_converter.Cast(value, out object marsh))
			{
				converted = marsh;
				return true;
			}
		}
		return false;
	}
}
