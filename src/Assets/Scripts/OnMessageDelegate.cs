public delegate void OnMessageDelegate();
