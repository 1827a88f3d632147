global using ShrinkWrap.Standard;
