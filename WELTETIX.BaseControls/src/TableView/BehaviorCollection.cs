/*
 * A typed list of IBehavior over CollectionBase, with a typed enumerator that wraps the base one
 * so foreach yields IBehavior. Add and Insert skip null, while AddRange and the indexer setter
 * store entries as they come.
 */
using System;

namespace WELTETIX.BaseControls.TableView {
	public class BehaviorCollection : System.Collections.CollectionBase {
		public BehaviorCollection():base(){
		}
		public BehaviorCollection(IBehavior[] Items) : this(){
			this.AddRange(Items);
		}
		/// <summary>
		/// Copies references, so both collections share the same behavior objects.
		/// </summary>
		public BehaviorCollection(BehaviorCollection Items) : this(){
			this.AddRange(Items);
		}
		
		public virtual void AddRange(IBehavior[] Items){
			foreach(IBehavior b in Items){
				this.List.Add(b);
			}
		}
		public virtual void AddRange(BehaviorCollection Items){
			foreach(IBehavior b in Items){
				this.List.Add(b);
			}
		}
		public virtual void Add(IBehavior value){
			if(value!=null){
				this.List.Add(value);
			}
		}
		public virtual bool Contains(IBehavior value){
			return this.List.Contains(value);
		}
		public virtual int IndexOf(IBehavior value){
			return this.List.IndexOf(value);
		}
		public virtual void Insert(int index, IBehavior value){
			if(value!=null){
				this.List.Insert(index,value);
			}
		}
		public virtual IBehavior this[int index]{
			get{
				return (IBehavior)this.List[index];
			}
			set{
				this.List[index]=value;
			}
		}
		public virtual void Remove(IBehavior value){
			this.List.Remove(value);
		}
		/// <summary>
		/// The "new" keyword hides CollectionBase.GetEnumerator, so foreach on a BehaviorCollection
		/// variable gets this typed enumerator.
		/// </summary>
		public virtual new BehaviorCollection.Enumerator GetEnumerator(){
			return new BehaviorCollection.Enumerator(this);
		}

		public class Enumerator : object, System.Collections.IEnumerator{
			private System.Collections.IEnumerator wrapped;
			public Enumerator(BehaviorCollection collection){
				// The cast calls the base enumerator; calling GetEnumerator on the typed
				// collection would build another Enumerator and recurse without end.
				this.wrapped=(collection as System.Collections.CollectionBase).GetEnumerator();
			}
			public IBehavior Current{
				get{return (IBehavior) this.wrapped.Current;}
			}
			object System.Collections.IEnumerator.Current{
				get{return (IBehavior) this.wrapped.Current;}
			}
			public bool MoveNext(){
				return this.wrapped.MoveNext();
			}
      public void Reset(){
				this.wrapped.Reset();
			}
		}
	}
}
