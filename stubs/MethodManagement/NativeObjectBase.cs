// Stand-in for boost's NativeObjectBase, the base of the native objects the wrapper owns: it holds
// the virtual destructor of the object that derives from it (a delegate*<NativeObjectBase*, void>,
// kept as void*: Mono cannot lay out a struct whose field type names the struct itself).
namespace boost {
  internal unsafe struct NativeObjectBase {
    public void* Destructor;
  }
}
