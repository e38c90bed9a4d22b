/*
 * Keeps one persistent list of records of type T for each concrete subclass S, and converts it to
 * and from tab-separated text. The first instance to wake runs Initialize and survives scene
 * loads. Static accessors then read its List through a shared IterationIndex cursor, which
 * Get(int), Next, Prev, First and Last move. Text rows hold one column per public field of T,
 * matched by position in the order reflection returns the fields, so dumping and importing must
 * see the same type.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq ;
using System.Reflection ;

public abstract class DataSetList<T,S> : MonoBehaviour where T: class where  S: DataSetList<T,S>{
	private const string DELIMITER = "\t";
	public List<T> List = new List<T>();
	
	
	public int IterationIndex ;
	static S sInstance ;
	
	protected abstract void Initialize() ;	
	/// <summary>
	/// Null until a subclass instance has run Awake, so the static accessors below throw before
	/// then.
	/// </summary>
	public static S GetInstance(){ return sInstance ;}
	
	void Awake() {
		// Any later copy destroys its own GameObject, leaving the first instance and its list in
		// place.
		if (sInstance!=null && sInstance != (S)(object)this) {
			Destroy(gameObject) ;			
		}
		else {
			Initialize() ;
			DontDestroyOnLoad(gameObject) ;
			sInstance = (S)(object)this;
		}
	}
	
	public static T Get(int aIndex){
		GetInstance().IterationIndex = aIndex ;
		return GetInstance().List[GetInstance().IterationIndex] ;
	}
	public static T Get(){
		return GetInstance().List[GetInstance().IterationIndex] ;
	}
	public static int Count(){
		return GetInstance().List.Count ;
	}
	public static T Next(){
		GetInstance().IterationIndex ++ ;
		// Clamping keeps the cursor on the last element, so repeated Next calls keep returning it;
		// on an empty list no index is valid and the lookup throws.
		GetInstance().IterationIndex = Mathf.Clamp(GetInstance().IterationIndex , 0 , GetInstance().List.Count-1);
		return GetInstance().List[GetInstance().IterationIndex] ;
	}
	public static T Prev(){
		GetInstance().IterationIndex -- ;
		GetInstance().IterationIndex = Mathf.Clamp(GetInstance().IterationIndex , 0 , GetInstance().List.Count-1);
		return GetInstance().List[GetInstance().IterationIndex] ;
	}
	public static T First(){
		GetInstance().IterationIndex = 0 ;
		return GetInstance().List[GetInstance().IterationIndex] ;
	}
	public static T Last(){
		GetInstance().IterationIndex = GetInstance().List.Count-1 ;
		return GetInstance().List[GetInstance().IterationIndex] ;
	}
	public static T Find(System.Predicate<T> match){		
		return GetInstance().List.Find(match);	
	}
	public static bool Contains(T aData){
		return GetInstance().List.Contains(aData) ;
	}
	
	public static List<T> GetRange(int index , int range){
		return GetInstance().List.GetRange(index , range);
	}
	public static void Clear(){
		GetInstance().List.Clear();
	}	
	
	/// <summary>
	/// Builds the header row from the public field names of T, joined by tabs.
	/// </summary>
	public string DumpMembers(){
		List<string> aData = new List<string>();
		
		foreach(MemberInfo aMember in typeof(T).GetMembers()){
			if(aMember.MemberType == MemberTypes.Field){
				aData.Add(aMember.Name);
			}
		}
		return string.Join(DELIMITER , aData.ToArray());
	}
	public string DumpDataSetList(){
		List<string> aDataList = new  List<string>();
		List<string> aData = new  List<string>();
		
		foreach(T aSetData in GetInstance().List){
			
			foreach(MemberInfo aMember in typeof(T).GetMembers()){
				
				if(aMember.MemberType == MemberTypes.Field){
					System.Type aT = aSetData.GetType() ;
					
					// The field's runtime type is read, so every field value must be non-null;
					// arrays are flattened by concatenating the ToString output of their elements.
					if(aT.GetField(aMember.Name).GetValue(aSetData).GetType() == typeof(Vector3[])){
						aData.Add(StringVector3Array((Vector3[])aT.GetField(aMember.Name).GetValue(aSetData)));
					}
					else if(aT.GetField(aMember.Name).GetValue(aSetData).GetType() == typeof(Color[])){
						
						aData.Add(StringColorArray((Color[])aT.GetField(aMember.Name).GetValue(aSetData)));
					}
					else {
						aData.Add(aT.GetField(aMember.Name).GetValue(aSetData).ToString());
					}
				}
			}
			aDataList.Add(string.Join(DELIMITER , aData.ToArray()));
			// Cleared for each record so that each row holds only that record's columns.
			aData.Clear();
		}
		
		return string.Join("\n", aDataList.ToArray());
		
	}
	
	public void  ImportDataSetList(string aData)
	{
		List<FieldInfo> aMemberInfoList = new List<FieldInfo>();
		foreach(MemberInfo aMember in typeof(T).GetMembers()){
			if(aMember.MemberType == MemberTypes.Field){
				aMemberInfoList.Add((FieldInfo)aMember);
				
			}
		}
		
		// Importing replaces the current contents rather than appending to them.
		List.Clear();
		
		List<string> aDataSetArray = new List<string>(aData.Split('\n'));
		
		// Every line, blank ones included, becomes one new record.
		foreach(string aDataArray in aDataSetArray){
			// Only spaces and a CR are trimmed; the tabs stay, so an empty first or last column
			// keeps its place.
			List<string> aDataLine = new List<string>(aDataArray.Trim(' ', '\r').Split("\t".ToCharArray()));
			
			T aDataSet = (T)System.Activator.CreateInstance(typeof(T))	;
			int aIndex = 0 ;
			// The column index advances for every field, so a field of an unsupported type keeps
			// its default value but still consumes a column.
			foreach(FieldInfo aMemberInfo in aMemberInfoList){
				if(aMemberInfo.FieldType == typeof(int)){
					aMemberInfo.SetValue(aDataSet , int.Parse(aDataLine[aIndex])) ;
				}
				if(aMemberInfo.FieldType == typeof(float)){
					aMemberInfo.SetValue(aDataSet , float.Parse(aDataLine[aIndex])) ;
				}
				if(aMemberInfo.FieldType == typeof(string)){
					aMemberInfo.SetValue(aDataSet , aDataLine[aIndex]) ;
				}
				if(aMemberInfo.FieldType == typeof(Vector3)){
					aMemberInfo.SetValue(aDataSet , ParseVector3(aDataLine[aIndex])) ;
				}
				if(aMemberInfo.FieldType == typeof(Vector3[])){
					aMemberInfo.SetValue(aDataSet , ParseVector3Array(aDataLine[aIndex])) ;
				}
				if(aMemberInfo.FieldType == typeof(Color)){
					aMemberInfo.SetValue(aDataSet , ParseColor(aDataLine[aIndex])) ;
				}
				if(aMemberInfo.FieldType == typeof(Color[])){
					aMemberInfo.SetValue(aDataSet , ParseColorArray(aDataLine[aIndex])) ;
				}
				aIndex++ ;
			}
			
			List.Add(aDataSet);
		}
	}		
	
	public string StringVector3Array(Vector3[] aV3Array){
		string aStringData  =string.Empty;
		
		foreach(Vector3 aV3 in aV3Array){
			aStringData += aV3.ToString();
		}
		
		return aStringData ;
	}
	public Vector3 ParseVector3(string aDataLine){
		// Turns a Vector3 ToString form such as (1.0, 2.0, 3.0) into its three components;
		// float.Parse accepts the spaces after the commas.
		string [] aTemp = aDataLine.TrimEnd(')').TrimStart('(').Split(',') ;
		Vector3 aV3	= new Vector3(float.Parse(aTemp[0]) , float.Parse(aTemp[1]) , float.Parse(aTemp[2])); 
		
		return aV3 ;
	}
	public Vector3[] ParseVector3Array(string aDataLine){
		// Concatenated vectors such as (1.0, 2.0, 3.0)(4.0, 5.0, 6.0) split on )( into "(1.0, 2.0,
		// 3.0" and "4.0, 5.0, 6.0)", and ParseVector3 trims their stray parentheses; an empty
		// column gives an empty array.
		string [] aChar = new string[1]{")("} ;
		string [] aTempArray = aDataLine.Split(aChar , System.StringSplitOptions.RemoveEmptyEntries); 
		
		List<Vector3> aV3 = new List<Vector3>();
		
		foreach(string aTemp in aTempArray){
			aV3.Add(ParseVector3(aTemp));
		}
		return aV3.ToArray();
	}
	
	public string StringColorArray(Color[] aCArray){
		string aStringData  =string.Empty;
		
		foreach(Color aC in aCArray){
			aStringData += aC.ToString();
		}
		
		return aStringData ;
	}
	
	public Color ParseColor(string aDataLine){
		// Color ToString output looks like RGBA(1.000, 0.000, 0.000, 1.000); removing the prefix
		// leaves the same parenthesised form that ParseVector3 handles, but with four components.
		aDataLine = aDataLine.Replace("RGBA" , string.Empty);
		string [] aTemp = aDataLine.TrimEnd(')').TrimStart('(').Split(',') ;
		
		Color aC	= new  Color(
			float.Parse(aTemp[0]) , 
			float.Parse(aTemp[1]) ,
			float.Parse(aTemp[2]) , 
			float.Parse(aTemp[3])
			); 
		return aC ;
	}
	public Color[] ParseColorArray(string aDataLine){
		// Every prefix is removed first, so the )( split works exactly as in ParseVector3Array.
		aDataLine = aDataLine.Replace("RGBA" , string.Empty);
		string [] aChar = new string[1]{")("} ;
		string [] aTempArray = aDataLine.Split(aChar , System.StringSplitOptions.RemoveEmptyEntries); 
		
		List<Color> aC = new List<Color>();
		
		foreach(string aTemp in aTempArray){
			aC.Add(ParseColor(aTemp));
		}
		return aC.ToArray();
	}
}
