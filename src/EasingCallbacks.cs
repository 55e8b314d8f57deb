/// <summary>Action that does not take any argument</summary>
public delegate void Callback();

/// <summary>Action that takes one argument of the type: T</summary>
public delegate void Callback<T>(T arg1);

/// <summary>Action that takes two arguments: T and U</summary>
public delegate void Callback<T, U>(T arg1, U arg2);

/// <summary>Action that takes three arguments: T, U and W</summary>
public delegate void Callback<T, U, W>(T arg1, U arg2, W arg3);
