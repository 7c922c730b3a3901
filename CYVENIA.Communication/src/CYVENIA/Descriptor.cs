/*
 * Class attribute holding a title and an optional label for building display strings; the Type
 * constructor copies both from the attribute already applied to a class and throws
 * ArgumentException if there is none.
 */
using System;
using System.Reflection;

namespace CYVENIA
{
	[AttributeUsage(AttributeTargets.Class)]
	public class Descriptor : Attribute
	{
		string title;

		public string Title
		{
			get { return title; }
			set { title = value; }
		}

		string label;

		public string Label
		{
			get { return label; }
			set { label = value; }
		}

		public Descriptor(string title, string label)
		{
			this.title = title;
			this.label = label;
		}

		public Descriptor(Type type)
		{
			Descriptor d = (Descriptor)Attribute.GetCustomAttribute(type, typeof(Descriptor));
			if (d != null)
			{
				this.title = d.title;
				this.label = d.label;
			}
			else
				throw new ArgumentException("The Type does not contain Descriptor Attribute");
		}

		/// <summary>
		/// A non-empty name takes the label's place: title "Meter" and name "A" give "Meter (A)"; a
		/// null or empty name falls back to ToString().
		/// </summary>
		public string ToString(string name)
		{
			if ((name != null) && (name.Length > 0))
				return string.Format("{0} ({1})",title, name);
			else
				return this.ToString();
		}

		public override string ToString()
		{
			return title + ((label != null) && (label.Length > 0) ? string.Format(" ({0})", label) : "");
		}
	}
}
