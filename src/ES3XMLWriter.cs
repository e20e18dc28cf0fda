/*
 * Declares an empty ES3XMLWriter class with no members or behaviour.
 */
using UnityEngine;
using System.Xml.Serialization;

public class ES3XMLWriter
{
}
