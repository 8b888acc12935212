; the bill of materials: open the window, read the drawing and the wire table, list every category, write the workbook too, draw the table at 0,-20
(wire:sharp-bom)
!click buttonDwg
all
!click buttonWireTable
all
!click buttonAddType
!check checkExlOut
!click buttonOk
0,-20
