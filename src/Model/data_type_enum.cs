namespace BmsApplication.Model
{
    /// <summary>
    /// Values are implicit from 0, so EnumDataVarEnd is 0 and a zeroed entry reads as end.
    /// Inserting a member shifts every later code.
    /// </summary>
    enum data_type_enum
    {
        EnumDataVarEnd,
        EnumDataVarU8,         /**< u8类型. */
        EnumDataVarS8,         /**< s8类型. */
        EnumDataVarU16,        /**< u16类型. */
        EnumDataVarS16,        /**< s16类型.*/
        EnumDataVarU32,        /**< u32类型. */
        EnumDataVarS32,        /**< s32类型.*/
        EnumDataArrayU8,     /*u8类型数组*/
        EnumDataVarFloat,      /**< float类型.*/
        EnumFunc,              /**< 函数类型.*/
        EnumReserve,           /**< 预留类型. */
        EnumEmptyU8,      //U8数据，但不是内容是空格，待定输入
        EnumEmptyU16,      //U16数据，但不是内容是空格，待定输入
        EnumEmptyU32
    };
}
