/*
 * Extension methods that copy a GameObject into the hierarchy and find objects in the transform
 * tree by name or by a slash-separated path. Clone and CreateChild both call Object.Instantiate
 * and then SetParent with worldPositionStays false; the named overloads delegate to them and then
 * rename the result. GetDeepChildObject splits a path and steps through GetChildObject one segment
 * at a time, with '..' moving up a level. GetDeepChildComponent builds on it to fetch a component
 * from the target.
 */
using UnityEngine;

public static class GameObjectExtensions  {
	/// <summary>
	/// This object, cloned as an object along the transform hierarchy. (NOT referenced instantiation)
	/// </summary>
	/// <param name="self">This Object</param>
	/// <returns>Clone placed under the same parent</returns>
	public static GameObject Clone( this GameObject self ) {
		var go = Object.Instantiate( self ) as GameObject;
		// Passing false keeps the copied local position, rotation and scale, so under the same
		// parent the clone lands exactly where self is.
		go.transform.SetParent( self.transform.parent, false );
		return go;
	}

	public static GameObject Clone( this GameObject self, string name ) {
		var go = Clone( self );
		if( go != null ) {
			go.name = name;
		}
		return go;
	}

	/// <summary>
	/// Instantiate this object. (NOT referenced instantiation)
	/// </summary>
	/// <param name="self">This Object</param>
	/// <param name="parent">parent object</param>
	/// <returns>Instance belonging to its hierarchy</returns>
	public static GameObject CreateChild( this GameObject self, Transform parent ) {
		var go = Object.Instantiate( self ) as GameObject;
		go.transform.SetParent( parent, false );
		return go;
	}

	/// <summary>
	/// Instantiate this object. (NOT referenced instantiation)
	/// </summary>
	/// <param name="self">This Object</param>
	/// <param name="parent">parent object</param>
	/// <param name="name">initial name</param>
	/// <returns>Instance belonging to its hierarchy</returns>
	public static GameObject CreateChild( this GameObject self, Transform parent, string name ) {
		var go = CreateChild( self, parent );
		if( go != null ) {
			go.name = name;
		}
		return go;
	}

	/// <see cref="Transform.Find"/>
	public static GameObject FindGameObject( this GameObject self, string name ) {
		var tf = self.transform.Find( name );
		return tf != null ? tf.gameObject : null;
	}

	/// <see cref="Transform.Find"/>
	public static GameObject FindGameObject( this Component self, string name ) {
		var tf = self.transform.Find( name );
		return tf != null ? tf.gameObject : null;
	}

	/// <summary>
	/// path 目标对象获取
	/// </summary>
	public static T GetDeepChildComponent<T>( this GameObject self, string path ) where T : Component {
		var go = self.GetDeepChildObject( path );
		if( go == null ) {
			return null;
		}
		var component = go.GetComponent<T>();
		if( component == null ) {
			return null;
		}
		return component;
	}

	/// <summary>
	/// path 目标对象获取
	/// </summary>
	public static GameObject GetDeepChildObject( this GameObject self, string childNamePath ) {
		if( childNamePath == string.Empty ) {
			return self;
		}
		// Example: "../Panel/Button" moves to the parent, then to its child Panel, then to Panel's
		// child Button. If a name segment is not found, self becomes null, and each later name
		// segment also returns null through GetChildObject.
		var names = childNamePath.Split( '/' );
		foreach( var name in names ) {
			if( name == ".." ) {
				// At the root, '..' ends the walk early and returns the root without reading the
				// remaining segments.
				if( self.transform.parent == null ) {
					return self;
				}
				self = self.transform.parent.gameObject;
			}
			else {
				self = self.GetChildObject( name );
			}
		}
		return self;
	}

	/// <summary>
	/// child object 取得
	/// </summary>
	public static GameObject GetChildObject( this GameObject obj, string childName ) {
		// A null input returns null, so a missing segment in GetDeepChildObject passes through
		// instead of throwing.
		if( obj == null ) {
			return null;
		}
		if( childName == string.Empty ) {
			return null;
		}
		var child = obj.transform.FindChild( childName );
		if( child == null ) {
			return null;
		}
		return child.gameObject;
	}
}
